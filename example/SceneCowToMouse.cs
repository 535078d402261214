using System;
using System.Reflection;
using UnityEngine;

// The scenes 1_Cow, 2_Pig, 3_Crocodile, 4_Parrot and 5_Mouse: the Level first, then the animals with their
// controllers, colliders and the references their code reads. Sound tables: Resources/Sounds/Sound_<Name>.xml.
public static partial class Scenes
{
    static partial void BuildCow()
    {
        AnimalLevel("1_Cow", new Color(0.6f, 0.85f, 0.5f));
        Cow cow = NewAnimal<Cow>("Cow", 0f, -0.2f, 0f, 3f, 2f,
            Build.S("Idle").Loop().With(new CowIdle()),
            Build.S("Idle2", 2f).On(0.5f, "LeaveHeadCowZone"),
            Build.S("Action1", 2f),
            Build.S("Action2", 1.5f).On(0.4f, "LeaveTailCowZone"),
            Build.S("Action3", 2f));
        float[] flyX = { -1f, 0.4f, 1.2f };
        for (int i = 0; i < flyX.Length; i++)
        {
            Animal fly = NewAnimal<Animal>("Fly" + (i + 1), flyX[i], 1.2f, -0.5f, 0.3f, 0.3f,
                Build.S("Idle").Loop(), Build.S("Flying").Loop(), Build.S("Landing", 0.5f));
            Build.Set(fly, "meshName", "Fly");
            Build.Add<ElephanFlyMove>(fly.gameObject, "cow", cow);
        }
        Build.Add<BackSplitSounds>(Build.Go("BackSounds"), "soundsPool",
            new[] { Build.Sound("Cow_Back_Birds", 4f), Build.Sound("Cow_Back_Wind", 5f), Build.Sound("Cow_Back_Bees", 3f) });
        Build.Add<BaterflyPoint>(Build.Go("ButterflyPoint", cow.transform, 0.4f, 0.9f, -0.3f), "angle", 15f, "scaredAnimal", cow);
    }

    static partial void BuildPig()
    {
        AnimalLevel("2_Pig", new Color(0.75f, 0.65f, 0.45f));
        TouchLocalController touch = Build.Add<TouchLocalController>(Build.Go("TouchLocal"));
        Pig pig = NewAnimal<Pig>("Pig", 0f, -0.5f, 0f, 3f, 2.2f,
            Build.S("Idle").Loop(),
            Build.S("Action1", 1.5f).On(0.3f, "SpawnParticle").With(new CowToMouse.ExitTo { next = "Action1Freeze" }),
            Build.S("Action1Freeze").Loop().NoParameter(),
            Build.S("Action2", 2f),
            Build.S("Action3", 2.5f).On(0.8f, "RunDirtParticle"),
            Build.S("Action1End", 1f));
        GameObject dirt = Build.Go("Dirt", pig.transform, 0.3f, -1f, -0.3f);
        dirt.SetActive(false);
        Build.Set(pig, "ps", dirt.AddComponent<ParticleSystem>(),
            "myParticleSystem", CowToMouse.Bubbles("PigBubbles", pig.transform, -1.3f, 0.3f),
            "blowParticles", Build.Go("PigBubbleBlow", pig.transform).AddComponent<ParticleSystem>(),
            "touchLocalController", touch, "emmitRateRange", new Vector2(0f, 0.4f));
    }

    static partial void BuildCrocodile()
    {
        AnimalLevel("3_Crocodile", new Color(0.5f, 0.75f, 0.9f));
        TouchLocalController touch = Build.Add<TouchLocalController>(Build.Go("TouchLocal"));
        FishPool pool = Build.Add<FishPool>(Build.Go("FishPool"));
        Water2D water = CowToMouse.Water<Water2D>("Water", 0f, -0.4f);
        Build.Set(CowToMouse.Water<Water2DBack>("WaterBack", -7f, 0.5f), "frontWater", water, "shiftAgainstFrontWater", 0.15f);
        Crocodile croc = NewAnimal<Crocodile>("Crocodile", -1.7f, -0.73f, 0f, 3f, 1f,
            Build.S("Idle").Loop(),
            Build.S("Action0", 3f).On(0.2f, "SpawnParticle"),
            Build.S("Action1", 2f),
            Build.S("Action2", 2f));
        croc.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(3f, 1f);
        Duck duck = NewAnimal<Duck>("Duck", 1f, -0.55f, 0f, 0.8f, 0.8f,
            Build.S("Idle").Loop(), Build.S("Action1", 1.5f), Build.S("Action2", 1.5f), Build.S("Action3", 2f));
        duck.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
        Build.Set(croc, "blowParticles", Build.Go("CrocBubbleBlow", croc.transform).AddComponent<ParticleSystem>(),
            "myParticleSystem", CowToMouse.Bubbles("CrocBubbles", croc.transform, -1.2f, 0.3f),
            "touchLocalController", touch, "duck", duck, "waveSpot", new Water2D.WaveSpot(), "water2D", water,
            "fishPool", pool, "emmitRateRange", new Vector2(0f, 0.3f), "lockedClips", new[] { ClipOf(croc, "Action2") });
        Build.Set(duck, "crocodile", croc, "waveSpot", new Water2D.WaveSpot { limmit = 0.05f }, "water2D", water, "fishPool", pool);
        float[] fishX = { -2f, 0f, 2f }, fishY = { -1.8f, -2.5f, -2.1f };
        for (int i = 0; i < fishX.Length; i++)
        {
            GameObject fish = Build.Go("Fish" + (i + 1), pool.transform, fishX[i], fishY[i], 0.2f);
            fish.transform.localScale = new Vector3(i % 2 == 0 ? 1f : -1f, 1f, 1f);
            Build.Box(fish, 0.6f, 0.3f);
            BoxCollider2D trigger = fish.AddComponent<BoxCollider2D>();
            trigger.size = new Vector2(0.6f, 0.3f);
            trigger.isTrigger = true;
            Build.Add<Fish>(fish, "myAnimator", Build.Animate(fish, Build.S("Swim").Loop().NoParameter()), "fishPool", pool,
                "speedlimmit", 0.01f, "wavePower", 0.1f, "stresUpDownPower", 0.1f, "swimingHeightRange", new Vector2(-1.4f, -2.9f));
        }
    }

    static partial void BuildParrot()
    {
        AnimalLevel("4_Parrot", new Color(0.45f, 0.7f, 0.45f));
        Parrot parrot = NewAnimal<Parrot>("Parrot", 0f, 0.9f, 0f, 1.6f, 2.4f,
            Build.S("Idle").Loop(),
            Build.S("Action1", 3f).On(0.5f, "RunPS"),
            Build.S("Action2", 2f).On(0.3f, "RunPS"),
            Build.S("Action3", 2f));
        Transform head = Build.Go("Head", parrot.transform, 0f, 0.7f, -0.2f).transform;
        Vector2[] lookAt = { new Vector2(-0.06f, -0.05f), new Vector2(0f, -0.07f), new Vector2(0.06f, -0.05f), new Vector2(0f, 0.06f) };
        Vector2[] idleLook = { new Vector2(0f, 0f), new Vector2(0.03f, 0.02f), new Vector2(-0.03f, 0.02f) };
        Build.Set(parrot, "leftEye", Build.Go("LeftEye", head, -0.25f), "rightEye", Build.Go("RightEye", head, 0.25f),
            "leCenterTr", Build.Go("LeftEyeCenter", head, -0.25f).transform, "reCenterTr", Build.Go("RightEyeCenter", head, 0.25f).transform,
            "lPoints", lookAt, "rPoints", lookAt.Clone(), "lcenter", idleLook, "rcenter", idleLook.Clone(),
            "fethersPS", new[] { Build.Go("FeathersLeft", parrot.transform, -0.6f).AddComponent<ParticleSystem>(),
                Build.Go("FeathersRight", parrot.transform, 0.6f).AddComponent<ParticleSystem>() });
        Material bird = Build.Mat("Bird", Build.Picture("Bird")), shell = Build.Mat("Shell", Build.Picture("Shell"));
        Material[] birds = Array.ConvertAll(new[] { "BirdBlue", "BirdGreen", "BirdPink", "BirdYellow" }, n => Build.Mat(n, Build.Picture(n)));
        string[] names = { "LeftEgg", "CenterEgg", "RightEgg" };
        Egg[] eggs = new Egg[names.Length];
        for (int i = 0; i < eggs.Length; i++)
        {
            eggs[i] = NewAnimal<Egg>(names[i], -1.3f + 1.3f * i, -1.9f, -0.2f, 0.9f, 1.1f,
                Build.S("Idle").Loop(), Build.S("Action1", 1.5f), Build.S("Action2", 2f).On(1f, "SetRandomMat"));
            Build.Mesh(Build.Go("Shell", eggs[i].transform), shell);
            Build.Mesh(Build.Go("Chick", eggs[i].transform, 0f, 0.3f, 0.1f), bird);
            Build.Set(eggs[i], "meshName", "Egg", "birdsMat", birds, "baseBirdMat", bird, "parrot", parrot);
        }
        Build.Set(parrot, "leftEgg", eggs[0], "centerEgg", eggs[1], "rightEgg", eggs[2], "relatedClips", new[] { new Animal.AnimRelated
        {
            anim = ClipOf(parrot, "Action3"),
            related = new[] { new Animal.AnimRelated.AnimalRelatedAnim { animal = eggs[1], clip = ClipOf(eggs[1], "Action1") } },
        } });
        Build.Add<BaterflyPoint>(Build.Go("ButterflyPoint", null, 1.8f, 1.6f, -0.3f), "angle", -20f, "scaredAnimal", parrot);
    }

    static partial void BuildMouse()
    {
        AnimalLevel("5_Mouse", new Color(0.85f, 0.75f, 0.6f));
        MouseSmall small = NewAnimal<MouseSmall>("MouseSmall", -1.5f, -1.1f, -0.1f, 0.8f, 0.8f,
            Build.S("Idle").Loop(), Build.S("Action1", 1f), Build.S("Action2", 1.5f));
        Type jumpType = typeof(MouseSmall).GetNestedType("JumpData", BindingFlags.NonPublic);
        Array jumps = Array.CreateInstance(jumpType, 2);
        Func<float, Vector3, object> jump = (turns, parts) => Build.Set(Activator.CreateInstance(jumpType, true),
            "xPCurve", Curve(0f, 0f, 1f, 1f), "xRCurve", Curve(0f, 0f, 1f, turns), "vParts", parts);
        jumps.SetValue(jump(1f, new Vector3(0f, 0f, 1f)), 0);
        jumps.SetValue(jump(-1f, new Vector3(1f, 0f, 0f)), 1);
        Build.Set(small, "jumpBody", Build.Go("JumpBody", small.transform), "jumpsData", jumps);
        MouseOld old = NewAnimal<MouseOld>("MouseOld", -3.2f, -1f, 0f, 1.6f, 2f,
            Build.S("Idle").Loop(), Build.S("Action1", 1.2f), Build.S("useBlend").Loop().NoParameter());
        Build.Set(old, "smallMouse", small, "childHTapHoldCurve", Curve(0f, 0f, 1f, 0.3f), "childJumpCurve", Curve(0f, 0f, 0.4f, 1.5f, 0.8f, 0f));
        LineCurve path = Build.Add<LineCurve>(Build.Go("SonPath"), "speed", 0.03f, "points", new[] {
            new Vector3(-1f, -2.6f, 0f), new Vector3(1.5f, -2.4f, 0f), new Vector3(4f, -2.8f, 0f), new Vector3(1.5f, -3.1f, 0f), new Vector3(-1f, -2.6f, 0f) });
        Animal son = NewAnimal<Animal>("MouseBig", -1f, -2.6f, -0.3f, 1f, 0.8f,
            Build.S("Idle").Loop(), Build.S("Action1").Loop(), Build.S("Action2", 1.5f));
        Build.Add<MouseBigSon>(son.gameObject, "lineCurve", path);
        Animal mom = NewAnimal<Animal>("MouseMom", 3.6f, 0.2f, 0f, 1.2f, 1.8f,
            Build.S("Idle").Loop(), Build.S("Action1", 2f), Build.S("Action2", 2f));
        Build.Set(NewAnimal<MouseFamily>("MouseDad", 2f, 0.2f, 0f, 1.2f, 1.8f, Build.S("Idle").Loop(), Build.S("Action1", 2f)), "feoncy", mom);
    }

    static class CowToMouse
    {
        // The controller's exit transition: when the state's clip has played it goes on to 'next', not back to the first state.
        public sealed class ExitTo : StateMachineBehaviour
        {
            public string next;
            float entered;

            public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { entered = Time.time; }

            public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
            {
                if (animator.GetNextAnimatorClipInfo(0).Length == 0 && Time.time - entered + Time.deltaTime >= animator.GetCurrentAnimatorClipInfo(0)[0].clip.length)
                    animator.SetTrigger(next);
            }
        }

        // Bubbles rising from this point (a MyParticleSystem with a bubble prefab).
        public static MyParticleSystem Bubbles(string name, Transform parent, float x, float y)
        {
            GameObject bubble = Build.Go("Bubble");
            Build.Sprite(bubble, "Bubble", 0.4f, 0.4f);
            Particle particle = bubble.AddComponent<Particle>();
            Build.Prefab(bubble);
            return Build.Add<MyParticleSystem>(Build.Go(name, parent, x, y, -0.3f), "particlePrefab", particle);
        }

        // A water strip 14 wide whose surface is at y = -0.8.
        public static T Water<T>(string name, float x, float z) where T : Water2D
        {
            GameObject go = Build.Go(name, null, x, -3.2f, z);
            Build.Mesh(go, Build.Mat(name, Build.Picture(name)));
            return Build.Add<T>(go, "width", 14f, "density", 28, "top", 2.4f);
        }
    }
}
