using UnityEngine;

// The build's scene list: a builder for each scene the code loads. The builders are in the Scene*.cs files.
public static partial class Scenes
{
    public const string First = "Loading";
    public const string Menu = "0_Menu";

    // The animals in card order: scene name and whether it is locked by default.
    public static readonly string[] AnimalScenes = { "1_Cow", "2_Pig", "3_Crocodile", "4_Parrot", "5_Mouse", "6_Rabbit", "7_Chicken", "8_Cat", "9_Frog" };
    public static readonly bool[] LockedByDefault = { false, false, true, true, true, true, true, true, true };

    public static void Register()
    {
        Host.RegisterScene(First, () => BuildLoading());
        Host.RegisterScene("0_Init", () => BuildInit());
        Host.RegisterScene(Menu, () => BuildMenu());
        Host.RegisterScene("1_Cow", () => BuildCow());
        Host.RegisterScene("2_Pig", () => BuildPig());
        Host.RegisterScene("3_Crocodile", () => BuildCrocodile());
        Host.RegisterScene("4_Parrot", () => BuildParrot());
        Host.RegisterScene("5_Mouse", () => BuildMouse());
        Host.RegisterScene("6_Rabbit", () => BuildRabbit());
        Host.RegisterScene("7_Chicken", () => BuildChicken());
        Host.RegisterScene("8_Cat", () => BuildCat());
        Host.RegisterScene("9_Frog", () => BuildFrog());
    }

    // The scene's Level, made first so that its Awake loads the sound table before the animals wake.
    static Level AnimalLevel(string scene, Color background)
    {
        return Build.Add<Level>(Build.Go("Level"), "SceneName", scene, "backgroundColor", background, "puzzlesForLevel", 9,
            "puzzleTex", Build.Picture(scene), "isLockByDefault", LockedByDefault[System.Array.IndexOf(AnimalScenes, scene)], "baterflyZ", -2f);
    }

    // A tappable animal: its box (myCollider), an animator with these states and the Animal itself.
    static T NewAnimal<T>(string name, float x, float y, float z, float w, float h, params Build.State[] states) where T : Animal
    {
        GameObject go = Build.Go(name, null, x, y, z);
        BoxCollider box = Build.Box(go, w, h);
        Build.Animate(go, states);
        return Build.Add<T>(go, "myCollider", box);
    }

    static AnimationClip ClipOf(Component animal, string name)
    {
        return System.Array.Find(animal.GetComponent<Animator>().runtimeAnimatorController.animationClips, c => c.name == name);
    }

    // Keys as time, value pairs.
    static AnimationCurve Curve(params float[] keys)
    {
        Keyframe[] frames = new Keyframe[keys.Length / 2];
        for (int i = 0; i < frames.Length; i++)
            frames[i] = new Keyframe(keys[2 * i], keys[2 * i + 1]);
        return new AnimationCurve(frames);
    }

    static partial void BuildLoading();
    static partial void BuildInit();
    static partial void BuildMenu();
    static partial void BuildCow();
    static partial void BuildPig();
    static partial void BuildCrocodile();
    static partial void BuildParrot();
    static partial void BuildMouse();
    static partial void BuildRabbit();
    static partial void BuildChicken();
    static partial void BuildCat();
    static partial void BuildFrog();
}
