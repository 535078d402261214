/*
 * Builds the menu scene's objects in code. A MainMenuLevel and a MainMenuScene share one sky
 * colour, and a MainMenuHelper object parents the four parts, each with its own camera. Component
 * fields are passed to Add and Set as name, value pairs. The local functions at the end make
 * prefab objects (menu animals, cards, bubbles, sparks, the share picture) that the parts receive
 * as references. The helper's references to the parts are set last, once all four parts exist.
 */
using UnityEngine;
using UnityEngine.UI;
using static Build;

// 0_Menu: the menu level and its four parts (main menu, cards, pairs game, puzzle game), as the scene file would hold them.
public static partial class Scenes
{
    static partial void BuildMenu()
    {
        Color sky = new Color(0.55f, 0.8f, 0.95f);
        // Strips the number and underscore from each scene name, so "3_Crocodile" becomes
        // "Crocodile". A name with no underscore stays whole, because IndexOf gives -1 and the
        // substring starts at 0. These names pick the pairs card art below, one per entry of
        // AnimalScenes.
        string[] names = System.Array.ConvertAll(AnimalScenes, s => s.Substring(s.IndexOf('_') + 1));
        MainMenuLevel level = Add<MainMenuLevel>(Go("MainMenuLevel"), "SceneName", Menu, "isSceneLevel", false, "enableMainCamera", false, "shootButterFly", false, "backgroundColor", sky);
        Add<MainMenuScene>(Go("MainMenuScene"), "backgroundColor", sky);
        GameObject helper = Go("MainMenuHelper");
        // The helper component is attached here, before the parts are parented under its
        // transform. Its references to the parts are filled in only at the end of this method,
        // after all four exist.
        level.mainMenuHelper = helper.AddComponent<MainMenuHelper>();

        GameObject main = Go("MainMenu", helper.transform);
        Build.Camera("MainMenuCamera", main.transform, -6f, sky);
        // The cow and pig sit mirrored at x = -3.5 and 3.5, and the frog is centred and a little
        // lower. MainMenuPlay gets the array along with a 1 second spawn delay.
        GameObject[] menuAnimals = { MenuAnimal("MenuCow", -3.5f, -1.8f), MenuAnimal("MenuPig", 3.5f, -1.8f), MenuAnimal("MenuFrog", 0f, -2.4f) };
        Add<MainMenuPlay>(Go("MenuAnimals", main.transform), "menuaAnims", menuAnimals, "delaySpawnAnims", 1f);
        GameObject logo = Go("Logo", main.transform, 0f, 1.8f);
        Build.Sprite(logo, "Logo", 5f, 2f);
        Add<LocalizeImage>(logo, "russianLogo", Art("LogoRussian", 5f, 2f));
        // Build.Sprite returns a component here, so DebugEnabler goes on the DebugInfo sprite's
        // own object.
        Build.Sprite(Go("DebugInfo", main.transform, -5f, 3f), "DebugInfo").gameObject.AddComponent<DebugEnabler>();

        GameObject cards = Go("CardsMenu", helper.transform);
        Camera cardsCamera = Build.Camera("CardsCamera", cards.transform, -60f, sky);
        TouchLocalController cardsTouch = Add<TouchLocalController>(cards, "myCamera", cardsCamera);
        GameObject blackPlane = Go("BlackPlane", cards.transform, 0f, 0f, -10f);
        MeshRenderer black = Build.Mesh(blackPlane, Mat("BlackPlane", null, "Unlit/Transparent"));
        // Setting sharedMaterial changes the BlackPlane material itself, so any renderer sharing
        // it gets the same colour. Alpha 0 starts it fully transparent, and the plane is also left
        // inactive. CardsTabletController receives the renderer as blackPlane.
        black.sharedMaterial.color = new Color(0f, 0f, 0f, 0f);
        blackPlane.SetActive(false);
        GameObject book = Go("Book", Go("BookHolder", cards.transform, 32f, -27f).transform);
        Build.Sprite(book, "Book", 12f, 14f);
        Add<MenuCardsBook>(book, "kidsShader", Shader.Find("Kids/Sprite"), "transparentShader", Shader.Find("Kids/SpriteTransparent"));
        // UnlockAnim is a prefab with its sparks as a child, and both card prefabs below get this
        // same one. Its Wave curves peak at time 1 with 0.05 for x, 0.08 for y and 10 for a.
        GameObject unlock = Prefab(Go("UnlockAnim"));
        Particles("UnlockSparks", unlock.transform);
        Add<UnlockedPuzzleAnim>(unlock, "xCurve", Wave(0.05f), "yCurve", Wave(0.08f), "aCurve", Wave(10f), "flyMat", Mat("PuzzleFly", null, "Kids/PuzzleFly"));
        Material open = Mat("CardOpen", null, "Kids/Card"), closed = Mat("CardClosed", null, "Kids/CardLocked");
        // The non-free card prefab is built once and used twice: as CardPrefab here and as
        // CardPrefab of CardsPuzzle in the puzzle game. The free card differs only by the timer
        // that CardPrefab adds when free is true.
        CardData card = CardPrefab("Card", unlock, open, closed, false);
        Add<CardsTabletController>(cards, "CardPrefab", card, "CardFreePrefab", CardPrefab("FreeCard", unlock, open, closed, true),
            "touchLocalController", cardsTouch, "menuCamera", cardsCamera, "blackPlane", black, "book", book.transform, "sharePictureBuilders", new[] { SharePicture() });

        GameObject pairs = Go("FindTheSame", helper.transform);
        TouchLocalController pairsTouch = Add<TouchLocalController>(pairs, "myCamera", Build.Camera("PairsCamera", pairs.transform, -6f, sky));
        GameObject pairCard = Prefab(Go("PairCard"));
        Box(pairCard, 1.2f, 1.5f, 0.1f);
        // The pair card is a prefab: a 1.2 by 1.5 box, 0.1 deep, with back and front sprites 0.01
        // to either side of its centre in z, so the two faces never share a depth.
        Card pairCardComponent = Add<Card>(pairCard, "backSide", Build.Sprite(Go("Back", pairCard.transform, 0f, 0f, 0.01f), "PairsBack", 1.2f, 1.5f),
            "frontSide", Build.Sprite(Go("Front", pairCard.transform, 0f, 0f, -0.01f), "PairsFront", 1.2f, 1.5f));
        GameObject animal = Go("PairsCat", pairs.transform, 4.4f, -1.2f);
        Build.Sprite(animal, "PairsCat", 1.6f, 1.6f);
        Animate(animal, S("Idle", 2f).Loop(), S("Action1", 3f), S("Action2", 1.5f), S("Action3", 1.5f));
        // The bubble system and its blow particles are both placed at (4.4, -0.4), 0.8 above the
        // cat at (4.4, -1.2), with bubbles of size 0.5.
        MyParticleSystem pairsBubbles = Bubbles("PairsBubbles", pairs.transform, 4.4f, -0.4f, 0.5f, out ParticleSystem pairsBlow);
        FindCardAnimal findCardAnimal = Add<FindCardAnimal>(animal, "myCollider", Box(animal, 1.6f, 1.6f), "myParticleSystem", pairsBubbles,
            "blowParticles", pairsBlow, "emmitRateRange", new Vector2(0.05f, 0.25f));
        // There is one card picture per animal, named "Pairs" plus the stripped name (PairsCow),
        // so this list follows AnimalScenes in order and count. cardSpacing is 0.3 wider and 0.2
        // taller than the 1.2 by 1.5 card.
        Add<FindTheSame>(pairs, "cardPrefabs", System.Array.ConvertAll(names, n => Art("Pairs" + n, 1.2f, 1.5f)), "backSide", Art("PairsCardBack", 1.2f, 1.5f),
            "cardSpacing", new Vector2(1.5f, 1.7f), "cardsHolder", Go("PairCards", pairs.transform, 0f, -2.3f), "cardHolderPrefab", pairCardComponent,
            "touchLocalController", pairsTouch, "findCardAnimal", findCardAnimal);

        GameObject puzzle = Go("PuzzleGame", helper.transform);
        Camera puzzleCamera = Build.Camera("PuzzleCamera", puzzle.transform, -60f, sky);
        TouchLocalController puzzleTouch = Add<TouchLocalController>(puzzle, "myCamera", puzzleCamera);
        GameObject gui = Ui("PuzzleGui", puzzle.transform);
        Animation guiAnimation = Clips(gui, 0.5f, "ShowUp", "HideUp");
        GameObject play = Ui("PlayButton", gui.transform);
        play.AddComponent<Button>();
        // The puzzle bubbles sit at (0, -20) with size 8, against size 0.5 in the pairs game.
        MyParticleSystem puzzleBubbles = Bubbles("PuzzleBubbles", puzzle.transform, 0f, -20f, 8f, out ParticleSystem puzzleBlow);
        // UncoverSparks is made with no parent, so Particles turns it into a prefab rather than a
        // child of the puzzle part.
        Add<CardsPuzzle>(puzzle, "CardPrefab", card, "touchLocalController", puzzleTouch, "menuCamera", puzzleCamera, "basicCardPuzzleMat", Mat("CardPuzzle", null, "Kids/Card"),
            "uncoverParticleSystemPrefab", Particles("UncoverSparks", null), "guiMenu", guiAnimation, "puzzlePlayBtn", play, "blowColor", Color.white,
            "myParticleSystem", puzzleBubbles, "blowParticles", puzzleBlow, "emmitRateRange", new Vector2(0.1f, 0.5f));

        // This runs last, because only now do the main menu, cards, pairs and puzzle objects all
        // exist to be handed to the helper.
        Set(level.mainMenuHelper, "mainMenuObject", main, "cardMenuObject", cards, "findSameMenuObject", pairs, "puzzleLevel", puzzle);

        // An animal of the main menu (MainMenuPlay spawns it): its sounds are under meshName in Sound_Menu.xml.
        static GameObject MenuAnimal(string name, float x, float y)
        {
            // The animal is made unparented and turned into a prefab. Its sprite and its collider
            // box are both 1.5 by 1.5.
            GameObject go = Prefab(Go(name, null, x, y));
            Build.Sprite(go, name, 1.5f, 1.5f);
            Animate(go, S("Idle", 2f).Loop(), S("Action1", 1.5f));
            Add<Animal>(go, "myCollider", Box(go, 1.5f, 1.5f), "meshName", name);
            return go;
        }

        // A particle system object; without a parent it is a prefab.
        static ParticleSystem Particles(string name, Transform parent, float x = 0f, float y = 0f)
        {
            GameObject go = Go(name, parent, x, y);
            // UncoverSparks is the one caller passing null. UnlockSparks, PuzzleSparks,
            // PurchaseSparks and the Blow systems get a parent and stay ordinary children.
            if (parent == null)
                Prefab(go);
            return go.AddComponent<ParticleSystem>();
        }

        // Makes a hump through three keys: 0 at time 0, the amplitude at time 1, and 0 again at
        // time 2. For example, Wave(0.08f) rises to 0.08 and falls back.
        static AnimationCurve Wave(float amplitude)
        {
            return new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, amplitude), new Keyframe(2f, 0f));
        }

        // Bubbles (a Particle prefab of the given size) and the system that pops them.
        static MyParticleSystem Bubbles(string name, Transform parent, float x, float y, float size, out ParticleSystem blow)
        {
            GameObject bubble = Prefab(Go(name + "Bubble"));
            Build.Sprite(bubble, "Bubble", size, size);
            // The out value must be assigned before the return, as C# requires. The blow system
            // and the returned system share the same parent and position, while the bubble prefab
            // itself stays unparented.
            blow = Particles(name + "Blow", parent, x, y);
            return Add<MyParticleSystem>(Go(name, parent, x, y), "particlePrefab", bubble.AddComponent<Particle>());
        }

        // A card: its quad is the background; the puzzle pieces go under PuzzleHolder/PuzzlePivot (the only other meshes).
        static CardData CardPrefab(string name, GameObject unlockAnim, Material open, Material closed, bool free)
        {
            // Builds the card root with its background quad and base animation, then PuzzleHolder,
            // then PuzzlePivot with three clips, and under the pivot both Puzzles and
            // BuildedPuzzle. PuzzleMenuHolder on the holder and CardData on the root receive
            // references into this tree.
            GameObject go = Prefab(Go(name));
            // Each card prefab gets a background material named after it (Card or FreeCard), while
            // the open and closed puzzle materials are the shared ones passed in.
            MeshRenderer background = Build.Mesh(go, Mat(name));
            Animation baseAnimation = Clips(go, 0.9f, "PuzzlePurchase", "PuzzleBuilded");
            GameObject holder = Go("PuzzleHolder", go.transform);
            GameObject pivot = Go("PuzzlePivot", holder.transform);
            Animation pivotAnimation = Clips(pivot, 1f, "PuzzleBlowUp", "PuzzleGroupUp", "PuzzleCentered");
            Transform puzzles = Go("Puzzles", pivot.transform).transform;
            BuildedPuzzleHolder builded = Go("BuildedPuzzle", pivot.transform).AddComponent<BuildedPuzzleHolder>();
            PuzzleMenuHolder menuHolder = Add<PuzzleMenuHolder>(holder, "UnlockAnim", unlockAnim, "myAnim", pivotAnimation,
                "ps", Particles("PuzzleSparks", holder.transform), "puzzles", puzzles, "buildedPuzzleHolder", builded);
            CardData card = Add<CardData>(go, "background", background, "puzzleMenuHolder", menuHolder, "cardBaseAnim", baseAnimation,
                "purchaseParticle", Particles("PurchaseSparks", go.transform), "openPuzzleMat", open, "closePuzzleMat", closed);
            // Only the FreeCard prefab gets the timer; for the plain card freeBtn is left unset.
            if (free)
            {
                GameObject timer = Ui("FreeTimer", go.transform);
                // This position is local to the card: 0.4 below its centre and 0.05 toward
                // negative z.
                timer.transform.localPosition = new Vector3(0f, -0.4f, -0.05f);
                Clips(timer, 0.3f, "ShowUp", "HideUp");
                card.freeBtn = Add<FreePuzzleTimer>(timer, "textUI", Label("Hours", timer.transform), "dotsUI", Label("Dots", timer.transform), "textUI2", Label("Minutes", timer.transform));
            }
            return card;
        }

        static Text Label(string name, Transform parent)
        {
            return Ui(name, parent).AddComponent<Text>();
        }

        // The picture shared for pieces: its own camera (DataSender renders it), some animals (two always shown), a title.
        static SharePictureBuilder SharePicture()
        {
            // The share picture is an unparented prefab at y = 300, away from the menu parts, and
            // its camera sits 10 units back along negative z.
            GameObject go = Prefab(Go("SharePicture", null, 0f, 300f));
            GameObject cameraObject = Go("ShareCamera", go.transform, 0f, 0f, -10f);
            Camera camera = cameraObject.AddComponent<Camera>();
            camera.backgroundColor = new Color(1f, 0.9f, 0.6f);
            DataSender sender = Add<DataSender>(cameraObject, "_camera", camera, "watermark", Picture("Watermark", 128, 64),
                "androidId", "org.example.animals", "faceBookPage", "https://www.facebook.com/example.animals");
            Transform animals = Go("Animals", go.transform).transform;
            // C# evaluates the x argument before Go runs, so childCount counts only the earlier
            // sprites, and the nine animals land at x = -8, -6, up to 8. Each object takes the
            // stripped name (ShareCow), while its art uses the full scene name (Share1_Cow).
            foreach (string n in AnimalScenes)
                Build.Sprite(Go("Share" + n.Substring(n.IndexOf('_') + 1), animals, -8f + 2f * animals.childCount, -1f), "Share" + n, 2f, 2f);
            // The first two children are the cow and the pig, the same two that LockedByDefault
            // leaves unlocked.
            return Add<SharePictureBuilder>(go, "animalHolder", animals, "fixedAnimal", new[] { animals.GetChild(0), animals.GetChild(1) }, "dataSender", sender,
                "text", Label("Title", go.transform), "textShadow", Label("TitleShadow", go.transform));
        }
    }
}
