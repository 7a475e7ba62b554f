using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host.Scenes
{
    // The tutorial scene "Tutorial": the match scene (Levels.Match.cs) with TutorialManager and TutorialArena, plus the
    // step prompts, each with the button that moves the tutorial on from its step, the SMG hint's animator, the players
    // counter shown for the bot fight, and the player's start point. The prompts' art and texts are blank.
    public static partial class Levels
    {
        public const string TutorialScene = "Tutorial";

        static partial void RegisterTutorial()
        {
            SceneManager.RegisterScene(TutorialScene, BuildTutorial);
        }

        private static void BuildTutorial()
        {
            TutorialManager manager = BuildMatch<TutorialManager, TutorialArena>();
            GameObject canvas = MatchCanvas("TutorialCanvas", null);
            GameObject Prompt(string name, GameObject parent, int step)
            {
                GameObject go = Build.Object(name, parent, false);
                if (step > 0)
                {
                    Build.Add<Button>(go).onClick.AddListener(() => manager.AdvanceTutorial(step));
                }
                return go;
            }

            GameObject prompt5 = Prompt("Prompt5", canvas, 0);
            GameObject prompt6 = Prompt("Prompt6", canvas, 12);
            GameObject playerCounter = Build.Get<Text>(Object.FindObjectOfType<UIManager>(), "playersLeftText").gameObject;
            playerCounter.SetActive(false);
            GameObject start = Build.Object("StartPosition");
            start.transform.position = new Vector3(0f, 0f, -20f);

            Build.Set(manager, "prompt1", Prompt("Prompt1", canvas, 1));
            Build.Set(manager, "prompt2", Prompt("Prompt2", canvas, 3));
            Build.Set(manager, "prompt3", Prompt("Prompt3", canvas, 5));
            Build.Set(manager, "prompt4", Prompt("Prompt4", canvas, 7));
            Build.Set(manager, "prompt5", prompt5);
            Build.Set(manager, "prompt5_a", Prompt("Prompt5_a", prompt5, 9));
            Build.Set(manager, "prompt5_b", Prompt("Prompt5_b", prompt5, 10));
            Build.Set(manager, "prompt6", prompt6);
            Build.Set(manager, "firstTutObj", Prompt("FirstTutorial", prompt6, 0));
            Build.Set(manager, "otherTutObj", Prompt("OtherTutorial", prompt6, 0));
            Build.Set(manager, "smgAnimator", Build.Add<Animator>(Build.Object("SmgHint", canvas)));
            Build.Set(manager, "playerCounter", playerCounter);
            Build.Set(manager, "startPosition", start.transform);
        }
    }
}
