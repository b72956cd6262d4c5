using ServerClientCommon;
using UnityEngine;

// The GUI scene's tutorial as the scene held it: its steps in order, their buttons, and the indexes that start each sequence.
public static class TutorialSteps
{
    public static GUITutorial Build(GameObject parent, WidgetAttack attack, WidgetOpponentBase oppBase)
    {
        GameObject root = new GameObject("Tutorial", typeof(UIWidget));
        root.transform.SetParent(parent.transform);
        GUITutorial tutorial = root.AddComponent<GUITutorial>();
        tutorial.ShowSpeed = 2;
        tutorial.MaxXPToShowTutorial = Database.LevelToXP(2);
        tutorial.MaxTowersToShowDefendTutorial = 0;  // while the base has no defender

        // greeting, at the main base: hello, a name, the search, the opponent's base
        tutorial.GreetingFirstStep = 0;
        GUITutStep greeting = Simple(root, "TutGreeting", "Welcome, commander! Tap to continue", new EventDelegate(tutorial, "GotoNextStep"));

        GUITutStepUserName name = Step<GUITutStepUserName>(root, "TutName");
        name.btnOK = Child(name.gameObject, "btnOK").AddComponent<UIButton>();  // wired to btnOK_Clicked; the name's answer goes on
        name.OKLable = Child(name.btnOK.gameObject, "OKLable").AddComponent<UILabel>();
        name.OKLable.text = "OK";

        GUITutStep search = Step<GUITutStepSpecialButton>(root, "TutSearch",
            new EventDelegate(attack, "btnSearchTutorial_Clicked"), new EventDelegate(tutorial, "GotoNextStepVeryLongDelay"));
        // the opponent's base: a mark on the map and the attack; the strike's start moves the tutorial on
        GUITutStep opponent = Step<GUITutStepSpecialButton>(root, "TutOppBase",
            new EventDelegate(tutorial, "OppBase_Clicked"), new EventDelegate(oppBase, "btnTutorialAttack_Clicked"));

        // attack, in the strike: each step goes on by itself once its target is done
        tutorial.AttackFirstStep = 4;
        GUITutStep terrorist = Strike(root, "TutTerrorist", GUITutStepStrikeTime.TARGET.Terrorist);
        GUITutStep bomb = Strike(root, "TutBomb", GUITutStepStrikeTime.TARGET.Bomb);
        GUITutStep safe = Strike(root, "TutSafe", GUITutStepStrikeTime.TARGET.Safe);

        // how to defend, back at the main base
        tutorial.HowToDefendFirstStep = 7;
        GUITutStep defend = Simple(root, "TutDefend", "Place defenders around your base to stop attackers. Tap to continue",
            new EventDelegate(tutorial, "GotoNextStep"));

        tutorial.Steps = new GUITutStep[] { greeting, name, search, opponent, terrorist, bomb, safe, defend };
        return tutorial;
    }

    // a step that the player taps to go on; its button runs the clicks in order
    static T Step<T>(GameObject root, string name, params EventDelegate[] clicks) where T : GUITutStep
    {
        T step = Child(root, name).AddComponent<T>();
        if (clicks.Length > 0)
            step.gameObject.AddComponent<UIButton>().onClick.AddRange(clicks);
        return step;
    }

    static GUITutStep Simple(GameObject root, string name, string text, EventDelegate click)
    {
        GUITutStepSimple step = Step<GUITutStepSimple>(root, name, click);
        step.TapToContinue = Child(step.gameObject, "TapToContinue").AddComponent<UILabel>();
        step.TapToContinue.text = text;
        step.SpeedMltplyr = 1;
        step.AmountMltplyr = 1;
        return step;
    }

    static GUITutStep Strike(GameObject root, string name, GUITutStepStrikeTime.TARGET target)
    {
        GUITutStepStrikeTime step = Step<GUITutStepStrikeTime>(root, name);
        step.Target = target;
        return step;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }
}
