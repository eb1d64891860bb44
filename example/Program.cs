// The start: it plays Unity's part and no more. It builds the main scene, wires the scene's buttons
// to mainGame's handlers, runs the frame loop and reads typed commands:
//   click PATH | set PATH VALUE | wait SECONDS | screen | quit
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public static class Program
{
    /// <summary>Builds the main scene: a root at the screen centre holding Tools and mainGame.</summary>
    public static mainGame BuildScene()
    {
        var root = new GameObject("Canvas");
        // Screen.width and Screen.height are ints, so the halves use integer division; on a 1280
        // by 720 screen the root sits at (640, 360), and everything below is placed relative to
        // it.
        root.transform.position = new Vector3(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2);
        var tools = root.AddComponent<Tools>();
        var mg = root.AddComponent<mainGame>();
        // Transform.Find makes any missing step of the path as a new child, so Under never gives
        // null here, and names such as buffNumText0 or pauseButton become objects on first lookup.
        Transform Under(GameObject parent, string name) => parent.transform.Find(name);
        // worldPositionStays is false, so the child keeps its local position and moves with its
        // new parent: a child at local (10, 0) under a container at (640, 360) ends up at (650,
        // 360).
        void Put(Component c, GameObject parent) => c.transform.SetParent(parent.transform, false);
        // GetComponent adds a Button when the object has none, so every node passed here gets a
        // Button that the listener is attached to.
        void On(GameObject button, UnityAction action) => button.GetComponent<Button>().onClick.AddListener(action);

        // Each part sits in the container that the game shows and hides it through: the home
        // controls in step1 and the buffs in step2, both in startNode; the summary's in endNode.
        foreach (var go in new[] { mg.step1, mg.step2 }) Put(go.transform, mg.startNode);
        mg.buffNumText = Enumerable.Range(0, 3).Select(i => Under(mg.step2, "buffNumText" + i).GetComponent<Text>()).ToArray();
        mg.buffButton = Enumerable.Range(0, 4).Select(i => Under(mg.step2, "buffButton" + i).GetComponent<Button>()).ToArray();
        foreach (var go in new[] { mg.startButtonNode, mg.stepLeftNode, mg.stepRightNode, mg.mainAdsButton })
            Put(go.transform, mg.step1);
        foreach (var go in new[] { mg.buffNumNode4, mg.buffAdvNode4, mg.buffSkillCant }) Put(go.transform, mg.step2);
        foreach (var c in new Component[] { mg.stepNumText, mg.mainAdsNumText }) Put(c, mg.step1);
        Put(mg.cardTrans, mg.cardsNode);
        foreach (var c in new Component[] { mg.nextCardName, mg.nextCardCost, mg.nextCardImage }) Put(c, mg.nextCardNode);
        Put(mg.energyBar.transform, mg.energyBarNode);
        Put(mg.battleSchText, mg.battleSchNode);
        Put(mg.mainBloodNum, mg.mainBloodNode);
        Put(mg.mainCoinNum, mg.mainCoinNode);
        Put(mg.titleTipsText, mg.titleTipsNode);
        Put(mg.bigTipsText, mg.bigTipsNode.gameObject);
        foreach (var go in new[] { mg.endNodeMission, mg.endNodetitle, mg.endNodeGoods, mg.endNodeSkills, mg.endNodeMeat, mg.endNodeButton, mg.endNodeUnlock })
            Put(go.transform, mg.endNode);
        // The guide's pieces are nested so that hiding guideNode hides them all: the light, the
        // guide button and the talk node go under guideNode, and the text and the talk button,
        // which holds its own text, go under the talk node.
        Put(tools.guideTalkButtonText, tools.guideTalkButton);
        foreach (var go in new[] { tools.guideLight, tools.guideButton, tools.guideTalkNode }) Put(go.transform, tools.guideNode);
        Put(tools.guideTalkText, tools.guideTalkNode);
        Put(tools.guideTalkButton.transform, tools.guideTalkNode);

        // What the scene keeps hidden until the game shows it.
        foreach (var go in new[] { mg.battleSchNode, tools.black, tools.guideNode, mg.buffSkillCant, mg.changeTargetButton, mg.endNode, mg.endNodeUnlock,
            mg.energyBarNode, mg.mainBloodNode, mg.mainCoinNode, mg.nextCardNode, mg.otherButton.gameObject, mg.otherTitle.gameObject,
            mg.packButtonNode, mg.skillButtonNode, mg.socialNode, mg.speedButtonNode, mg.step2, mg.titleTipsNode, mg.topNode })
            go.SetActive(false);

        On(mg.startButtonNode, mg.startButton);
        On(mg.stepLeftNode, mg.stepLeft);
        On(mg.stepRightNode, mg.stepRight);
        On(mg.speedButtonNode, mg.changeSpeed);
        On(mg.skillButtonNode, mg.showSkill);
        On(mg.packButtonNode, mg.showPackAll);
        On(mg.changeTargetButton, mg.changeTarget);
        On(mg.mainAdsButton, mg.mainAds);
        // k takes a fresh copy of i on each pass, because the lambda captures a variable;
        // capturing i itself would make every listener read it after the loop and call
        // buyABuff(4).
        for (int i = 0; i < 4; i++) { int k = i; mg.buffButton[i].onClick.AddListener(() => mg.buyABuff(k)); }
        On(mg.endNodeButton, mg.restart);
        On(Under(mg.topNode, "pauseButton").gameObject, mg.pauseButton);
        On(Under(mg.step1, "openSetting").gameObject, mg.openSetting);
        On(Under(mg.step1, "stepTips").gameObject, mg.stepTips);
        On(Under(mg.step1, "openCardShowAll").gameObject, mg.openCardShowAll);
        return mg;
    }

    /// <summary>
    /// Gives an object's own name in a path, with an index when earlier siblings share the name:
    /// the first "Text" among its siblings is "Text" and the third is "Text[2]". Parentless objects
    /// count as siblings of each other, in Host.Objects order.
    /// </summary>
    static string Segment(Transform t)
    {
        var siblings = t.parent == null ? Host.Objects.Where(o => o.transform.parent == null).Select(o => o.transform).ToList()
            : Enumerable.Range(0, t.parent.childCount).Select(t.parent.GetChild).ToList();
        int n = siblings.TakeWhile(s => s != t).Count(s => s.gameObject.name == t.gameObject.name);
        return n == 0 ? t.gameObject.name : t.gameObject.name + "[" + n + "]";
    }

    /// <summary>The path of an object below the scene's root, as the screen prints it.</summary>
    public static string PathOf(GameObject go)
    {
        var p = go.transform.parent;
        // The recursion stops at a child of a root, so a root's name never appears in its
        // descendants' paths: step1 inside startNode inside Canvas prints as "startNode/step1",
        // and Canvas alone prints as "Canvas".
        return p == null || p.parent == null ? Segment(go.transform) : PathOf(p.gameObject) + "/" + Segment(go.transform);
    }

    /// <summary>The active object at a printed path, or null.</summary>
    public static GameObject Find(string path) =>
        Host.Objects.FirstOrDefault(o => o.activeInHierarchy && PathOf(o) == path);

    /// <summary>Each active object that shows a text or is a button, by path.</summary>
    public static string Screen()
    {
        var sb = new StringBuilder();
        void Walk(Transform t)
        {
            var go = t.gameObject;
            if (!go.activeSelf) return;
            // A text faded out shows nothing.
            var text = go.GetComponents<Graphic>().Where(g => g.color.a > 0).Select(c => c is Text x ? x.text : c is TextMeshProUGUI m ? m.text : null).FirstOrDefault(s => s != null);
            // Buttons are picked out of the existing components rather than through GetComponent,
            // which would add a Button to every object it asks.
            var button = go.GetComponents<Component>().OfType<Button>().FirstOrDefault();
            // Each printed line reads "path: text [button]", or "[button, disabled]" when the
            // button is not interactable; line breaks become spaces so that each object keeps to
            // one line.
            if (!string.IsNullOrEmpty(text) || button != null)
                sb.AppendLine(PathOf(go) + (string.IsNullOrEmpty(text) ? "" : ": " + text.Replace("\n", " ")) +
                              (button == null ? "" : button.interactable ? " [button]" : " [button, disabled]"));
            for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i));
        }
        foreach (var root in Host.Objects.Where(o => o.transform.parent == null).ToList()) Walk(root.transform);
        return sb.ToString();
    }

    /// <summary>Runs one typed command; false on quit.</summary>
    public static bool Command(string line, TextWriter output)
    {
        // Splitting into at most three parts lets a set VALUE keep its spaces; for click the rest
        // is joined again with single spaces, so "click a b" looks up the path "a b".
        var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return true;
        switch (parts[0])
        {
            case "quit": return false;
            case "screen": output.Write(Screen()); break;
            // The invariant culture reads "0.5" the same way on every locale; Run steps frames of
            // 1/30 s until the seconds are covered.
            case "wait": Host.Run(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture)); break;
            case "click":
            {
                var go = parts.Length > 1 ? Find(string.Join(' ', parts.Skip(1))) : null;
                // When Host.Click refuses the click, the command reports that there is nothing to
                // click; when it honours it, one frame follows so that Start, Update, coroutines
                // and tweens react before the next command.
                if (go == null || !Host.Click(go)) output.WriteLine("nothing to click there");
                else Host.Frame();
                break;
            }
            case "set":
            {
                var go = parts.Length > 2 ? Find(parts[1]) : null;
                var slider = go?.GetComponents<Slider>().FirstOrDefault();
                if (go == null) output.WriteLine("nothing to set there");
                else if (slider != null) slider.value = float.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture);
                else go.GetComponent<InputField>().text = parts[2];
                break;
            }
            default: output.WriteLine("commands: click PATH | set PATH VALUE | wait SECONDS | screen | quit"); break;
        }
        return true;
    }

    public static void Main(string[] args)
    {
        Host.Reset(args.Length > 0 ? args[0] : Path.Combine(Environment.CurrentDirectory, "save"));
        // SceneManager.LoadScene clears every object and calls this hook at the end of a frame, so
        // a reload gets a freshly built scene.
        Host.SceneBuilder = () => BuildScene();
        BuildScene();
        // One second of frames lets the components' Start methods run and the opening animations
        // settle before the first screen is printed.
        Host.Run(1);
        Console.Write(Screen());
        string line;
        while ((line = Console.ReadLine()) != null && Command(line, Console.Out)) { }
    }
}
