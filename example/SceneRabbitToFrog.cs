/*
 * Builds four animal scenes in code. Each one starts with AnimalLevel, places its animals with
 * NewAnimal, and then links animals to each other with Build.Set once both sides exist. ClipOf is
 * only called after NewAnimal has given an animal its animator, since it looks clips up by name
 * there. The frog scene also lays out a graph: six jump points joined by seven raised Bezier
 * curves, and four walk points joined by three flatter LineCurves, all handed to one JumpPoints
 * object.
 */
using System;
using UnityEngine;

// The scenes 6_Rabbit, 7_Chicken, 8_Cat and 9_Frog: the Level first, then the animals with their controllers,
// colliders and the references their code reads. Sound tables: Resources/Sounds/Sound_<Name>.xml.
public static partial class Scenes
{
    static partial void BuildRabbit()
    {
        AnimalLevel("6_Rabbit", new Color(0.55f, 0.8f, 0.45f));
        Rabbit rabbit = NewAnimal<Rabbit>("Rabbit", -1.2f, -0.6f, 0f, 1.8f, 2.4f,
            Build.S("Idle").Loop(), Build.S("Action1", 3f), Build.S("Action2", 1.5f), Build.S("Action3", 2f));
        Carrot carrot = NewAnimal<Carrot>("Carrot", 1.3f, -2.2f, -0.2f, 0.6f, 1f, Build.S("Idle").Loop(), Build.S("Action1", 3f));
        // ClipOf finds the clip by name among the animator's clips, and Array.Find gives null when
        // no clip has that name, so the names here follow the S calls above. The rabbit and the
        // carrot point at each other, which is set once both exist.
        Build.Set(rabbit, "carrot", carrot, "lockedClips", new[] { ClipOf(rabbit, "Action1") });
        Build.Set(carrot, "rabbit", rabbit);
        // The butterfly point is a child of the rabbit, offset by (0.4, 1.3, -0.3).
        Build.Add<BaterflyPoint>(Build.Go("ButterflyPoint", rabbit.transform, 0.4f, 1.3f, -0.3f), "angle", -10f, "scaredAnimal", rabbit);
    }

    static partial void BuildChicken()
    {
        AnimalLevel("7_Chicken", new Color(0.8f, 0.85f, 0.5f));
        // Idle carries EndStep twice per loop, at 0.25 and at 0.75, and Action1 carries
        // RunRelative at 0.35. useBlend loops and uses NoParameter.
        CheckenLegs chicken = NewAnimal<CheckenLegs>("Chicken", -1.5f, -0.4f, 0f, 1.6f, 2f,
            Build.S("Idle").Loop().On(0.25f, "EndStep").On(0.75f, "EndStep"),
            Build.S("Action1", 1.2f).On(0.35f, "RunRelative"),
            Build.S("useBlend").Loop().NoParameter());
        ChickenChild[] chicks = new ChickenChild[2];
        for (int i = 0; i < chicks.Length; i++)
        {
            // Chick i is placed at x = 1 + 1.2i and y = -2.2 + 0.1i, so chick 1 sits at (1, -2.2)
            // and chick 2 at (2.2, -2.1). SetCanBeHit goes to 0 as Action3 starts and back to 1 at
            // 0.9, and entering Idle also sets it to 1.
            chicks[i] = NewAnimal<ChickenChild>("Chick" + (i + 1), 1f + 1.2f * i, -2.2f + 0.1f * i, -0.2f, 0.7f, 0.7f,
                Build.S("Idle").Loop().On(0f, "SetCanBeHit", 1), Build.S("Action1"), Build.S("Action2", 2f),
                Build.S("Action3").On(0f, "SetCanBeHit", 0).On(0.9f, "SetCanBeHit", 1));
            // Both chicks share the meshName "Chick", and Action3 is the locked clip of each.
            Build.Set(chicks[i], "meshName", "Chick", "lockedClips", new[] { ClipOf(chicks[i], "Action3") });
            // Curve reads time, value pairs here: (0, 0), (0.1, 1) and (0.2, 0). The curve peaks
            // at 1 at time 0.1 and is back at 0 by 0.2.
            Build.Add<PressRelateJumpAnim>(chicks[i].gameObject, "jumpCurve", Curve(0f, 0f, 0.1f, 1f, 0.2f, 0f));
        }
        // The chicks are linked to each other only after the loop, once both exist.
        Build.Set(chicks[0], "anotherChicken", chicks[1]);
        Build.Set(chicks[1], "anotherChicken", chicks[0]);
        PressHoldAnim hold = Build.Add<PressHoldAnim>(chicken.gameObject, "animal", chicken, "myAnimator", chicken.GetComponent<Animator>(),
            "noEndActionOnTapRelease", false);
        // rndCenter equals the chicken's start position (-1.5, -0.4, 0). The chicks array and the
        // PressHoldAnim made just above are handed over here.
        Build.Set(chicken, "rndCenter", new Vector3(-1.5f, -0.4f, 0f), "rndRange", new Vector3(2.5f, 0.3f, 0f), "chickens", chicks, "pressHold", hold);
        float[] bushX = { -4.2f, 4.3f };
        for (int i = 0; i < bushX.Length; i++)
        {
            // Two bushes are placed at x = -4.2 and 4.3, both at y -1.5 and z 0.3, and each gets
            // the same chicken.
            GameObject bush = Build.Go("Bush" + (i + 1), null, bushX[i], -1.5f, 0.3f);
            Build.Sprite(bush, "Bush", 2f, 1.5f);
            Build.Add<BushesShaker>(bush, "chicken", chicken);
        }
        GameObject hearts = Build.Go("Hearts", null, 1.6f, -1.4f, -0.4f);
        hearts.AddComponent<ParticleSystem>();
        GameObject together = Build.Go("HeartsSound", hearts.transform);
        // Both audio sources sit on one object, and only other gets a clip here.
        // AudioSourceWithBlend holds the pair as mainSource and otherSource.
        AudioSource main = together.AddComponent<AudioSource>(), other = together.AddComponent<AudioSource>();
        other.clip = Build.Sound("Chick_Together", 2f);
        Build.Add<heartparticles>(hearts, "animals", chicks,
            "togetherSound", Build.Add<AudioSourceWithBlend>(together, "mainSource", main, "otherSource", other));
    }

    static partial void BuildCat()
    {
        AnimalLevel("8_Cat", new Color(0.5f, 0.7f, 0.85f));
        // The branch is a wide, flat 7 by 0.5 box at (0, 1). Its states are Idle, Action1 and
        // Action3, so ClipOf(branch, "Action1") below finds a clip.
        FatCatBranch branch = NewAnimal<FatCatBranch>("Branch", 0f, 1f, 0f, 7f, 0.5f,
            Build.S("Idle").Loop(), Build.S("Action1", 1.5f), Build.S("Action3", 1.5f));
        float[] leafX = { -2.5f, 2.8f };
        for (int i = 0; i < leafX.Length; i++)
        {
            // The leaves are children of the branch, at local x -2.5 and 2.8.
            GameObject leaves = Build.Go("Leaves" + (i + 1), branch.transform, leafX[i], 0.5f, -0.1f);
            Build.Sprite(leaves, "Leaves", 1.5f, 1f);
            Build.Add<LeafsAnim>(leaves, "scalePower", 0.05f);
        }
        // The fat cat sits at y 1.9, above the branch at y 1, and only its Action3 state carries a
        // TiggerAction3.
        FatCat fat = NewAnimal<FatCat>("FatCat", -0.8f, 1.9f, -0.2f, 2.2f, 1.3f,
            Build.S("Idle").Loop(), Build.S("Action3", 2f).With(new TiggerAction3()));
        SmallCat small = NewAnimal<SmallCat>("SmallCat", 2f, -1.9f, 0f, 1.2f, 1.2f,
            Build.S("Idle").Loop(), Build.S("Action1", 1.5f), Build.S("Action2", 2f));
        Build.Set(fat, "branch", branch, "smallCat", small);
        // One AnimRelated entry links SmallCat's Action1 clip to the branch's Action1 clip.
        Build.Set(small, "relatedClips", new[] { new Animal.AnimRelated
        {
            anim = ClipOf(small, "Action1"),
            related = new[] { new Animal.AnimRelated.AnimalRelatedAnim { animal = branch, clip = ClipOf(branch, "Action1") } },
        } });
        Build.Add<BaterflyPoint>(Build.Go("ButterflyPoint", fat.transform, 0.6f, 0.7f, -0.3f), "angle", 20f, "scaredAnimal", fat);
        // ButterflyLimits has no parent, and its limmit is set to (-1, 2.5).
        Build.Add<BaterflyLimmits>(Build.Go("ButterflyLimits"), "limmit", new Vector2(-1f, 2.5f));
    }

    static partial void BuildFrog()
    {
        // Build.Set returns the object it fills, so the level from AnimalLevel gets its background
        // audio in the same expression. The same return value feeds moveCurves below.
        Build.Set(AnimalLevel("9_Frog", new Color(0.45f, 0.7f, 0.75f)), "backgroundAudio", Build.Sound("Frog_Pond", 8f));
        Transform points = Build.Go("Points").transform;
        // Index order matters here, because Curve takes the lower index first. The two end points
        // at x = -8.5 and 8.5 are the only ones with isOutOfScreen and isScreenClamped set.
        JumpKeyPoint[] jumps =
        {
            RabbitToFrog.Point("JumpOutLeft", points, -8.5f, -1.2f, 0f, true),
            RabbitToFrog.Point("Jump1", points, -4.2f, -2f, 0f),
            RabbitToFrog.Point("Jump2", points, -1.8f, -1f, 0.1f),
            RabbitToFrog.Point("Jump3", points, 0.8f, -2.2f, -0.1f),
            RabbitToFrog.Point("Jump4", points, 3.4f, -1.2f, 0f),
            RabbitToFrog.Point("JumpOutRight", points, 8.5f, -1.6f, 0f, true),
        };
        // Jump2 and Jump3 (indices 2 and 3) name each other as neigbors; no other point gets
        // neigbors here.
        Build.Set(jumps[2], "neigbors", new[] { jumps[3] });
        Build.Set(jumps[3], "neigbors", new[] { jumps[2] });
        JumpKeyPoint[] moves =
        {
            RabbitToFrog.Point("Walk1", points, -4.5f, 1f, 0f),
            RabbitToFrog.Point("Walk2", points, -1.5f, 1.4f, 0f),
            RabbitToFrog.Point("Walk3", points, 1.5f, 1.1f, 0f),
            RabbitToFrog.Point("Walk4", points, 4.5f, 1.5f, 0f),
        };
        Transform curves = Build.Go("Curves").transform;
        // There are seven index pairs, each with the lower index first. Five join points in order
        // (0-1 through 4-5) and two skip one point (1-3 and 2-4); jumpCurves[i] is the curve for
        // row i.
        int[,] jumpPairs = { { 0, 1 }, { 1, 2 }, { 2, 3 }, { 3, 4 }, { 4, 5 }, { 1, 3 }, { 2, 4 } };
        BezierCurve[] jumpCurves = new BezierCurve[jumpPairs.GetLength(0)];
        for (int i = 0; i < jumpCurves.Length; i++)
            jumpCurves[i] = RabbitToFrog.Curve<BezierCurve>(curves, jumps[jumpPairs[i, 0]], jumps[jumpPairs[i, 1]], 1.5f);
        // Four walk points give three curves: Walk1-Walk2, Walk2-Walk3 and Walk3-Walk4, each a
        // LineCurve lifted 0.3 with speed 1.2. The array can be typed BezierCurve because the
        // constraint on Curve makes LineCurve one.
        BezierCurve[] moveCurves = new BezierCurve[moves.Length - 1];
        for (int i = 0; i < moveCurves.Length; i++)
            moveCurves[i] = Build.Set(RabbitToFrog.Curve<LineCurve>(curves, moves[i], moves[i + 1], 0.3f), "speed", 1.2f);
        Build.Add<JumpPoints>(Build.Go("JumpPoints"), "jumpPoints", jumps, "movePoints", moves, "curves", jumpCurves, "moveCurves", moveCurves);
        // Two frogs both start at (-8, -1.2), near JumpOutLeft at (-8.5, -1.2). Frog1 gets ANY as
        // its allowed direction and Frog2 gets LEFT_ONLY, and both share the Frog meshName.
        for (int i = 0; i < 2; i++)
        {
            Animal frog = NewAnimal<Animal>("Frog" + (i + 1), -8f, -1.2f, 0f, 1f, 0.8f,
                Build.S("Idle").Loop(), Build.S("Action1"), Build.S("Action2", 1.5f));
            // JumpToPoint turns a frog 90 degrees about y: its box is as deep as it is wide.
            frog.GetComponent<BoxCollider>().size = new Vector3(1f, 0.8f, 1f);
            Build.Set(frog, "meshName", "Frog");
            Build.Add<JumpToPoint>(frog.gameObject, "_allowedDirection", i == 0 ? JumpPoints.AllowedDirection.ANY : JumpPoints.AllowedDirection.LEFT_ONLY);
        }
        // Tapping a walker must not run an action of its own (that would leave its last animation off Idle and
        // MoveToPoints would not start), so it is a NoAnimAnimal.
        NoAnimAnimal hedgehog = NewAnimal<NoAnimAnimal>("Hedgehog", 0f, 1.2f, 0f, 1f, 0.7f, Build.S("Idle").Loop(), Build.S("Walk").Loop());
        // MoveToPoints is added with no fields set here.
        Build.Add<MoveToPoints>(hedgehog.gameObject);
    }

    static class RabbitToFrog
    {
        public static JumpKeyPoint Point(string name, Transform parent, float x, float y, float zShift, bool outOfScreen = false)
        {
            // isOutOfScreen and isScreenClamped always take the same value.
            return Build.Add<JumpKeyPoint>(Build.Go(name, parent, x, y), "zShift", zShift, "isOutOfScreen", outOfScreen, "isScreenClamped", outOfScreen);
        }

        // A curve between two points (a before b in the JumpPoints list), placed at their middle with local points that go
        // from b to a (JumpToPoint and MoveToPoints run it backwards from the lower index) and rise 'lift' in between.
        public static T Curve<T>(Transform parent, JumpKeyPoint a, JumpKeyPoint b, float lift) where T : BezierCurve
        {
            // For example, from Jump1 (-4.2, -2) to Jump2 (-1.8, -1) the mid is (-3, -1.5). The
            // Bezier points become (1.2, 0.5), (0.4, 1.67), (-0.4, 1.33) and (-1.2, -0.5); the
            // inner two lie a third and two thirds of the way from b to a, raised by a lift of
            // 1.5.
            Vector3 pa = a.transform.position, pb = b.transform.position, mid = (pa + pb) * 0.5f, up = new Vector3(0f, lift, 0f);
            // Only x and y of the midpoint place the object, and the curve is named after both
            // points, such as Jump1-Jump2.
            GameObject go = Build.Go(a.name + "-" + b.name, parent, mid.x, mid.y);
            // A LineCurve gets three points: b, the raised midpoint, and a. For example, Walk1
            // (-4.5, 1) to Walk2 (-1.5, 1.4) gives (1.5, 0.2), (0, 0.3) and (-1.5, -0.2).
            Vector3[] points = typeof(T) == typeof(LineCurve)
                ? new[] { pb - mid, up, pa - mid }
                : new[] { pb - mid, Vector3.Lerp(pb, pa, 1f / 3f) - mid + up, Vector3.Lerp(pb, pa, 2f / 3f) - mid + up, pa - mid };
            return Build.Add<T>(go, "points", points);
        }
    }
}
