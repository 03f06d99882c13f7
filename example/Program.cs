// The start: a console host playing the loader's and the game's part, from typed lines (README.md).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BoneLib.BoneMenu;
using Il2CppSLZ.Marrow;
using MelonLoader;
using UnityEngine;

CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

// Index 0 is the left hand, 1 the right, as the mod's HandOf reads them.
Hand[] hands = { new Hand { Controller = new BaseController() }, new Hand { Controller = new BaseController() } };
BoneLib.Player.LeftHand = hands[0];
BoneLib.Player.RightHand = hands[1];

// As the loader does: the mod's assembly names its class in MelonInfo.
MelonInfoAttribute info = Assembly.Load("WigglesHandSigns").GetCustomAttribute<MelonInfoAttribute>();
MelonMod mod = (MelonMod)Activator.CreateInstance(info.Type);
mod.OnInitializeMelon();

Page page = (Page)Page.Root.Elements.Last(e => e.Name == "Hand Signs");

foreach (Element e in page.Elements)
{
    Show(e);
}

string line;

while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);

    try
    {
        if (words[0] == "menu")
        {
            Element e = page.Elements.First(x => x.Name == line.Substring(5));
            e.Press();
            Show(e);
        }
        else if (words[0] == "wait")
        {
            Time.unscaledTime += float.Parse(words[1]);
        }
        else
        {
            Hand hand = hands[Array.IndexOf(new[] { "left", "right" }, words[0])];

            foreach (string pair in words.Skip(1))
            {
                string[] kv = pair.Split('=');
                Set(hand, kv[0], float.Parse(kv[1]));
            }
        }
    }
    catch (Exception)
    {
        Console.WriteLine("cannot read: " + line);
        continue;
    }

    // One frame: the game writes the processed curls from the input, then the loader calls the mod.
    foreach (Hand h in hands)
    {
        BaseController c = h.Controller;
        c._processedThumb = c._processedMiddle = c._processedRing = c._processedPinky = c.Grip;
        c._processedIndex = c.Trigger;
    }

    mod.OnFixedUpdate();
    mod.OnUpdate();
    mod.OnLateUpdate();
    Console.WriteLine("left " + Curls(hands[0].Controller) + "  right " + Curls(hands[1].Controller));
}

static void Show(Element e)
{
    Console.WriteLine(e.Value == null ? e.Name : e.Name + ": " + e.Value);
}

static void Set(Hand hand, string key, float value)
{
    BaseController c = hand.Controller;

    switch (key)
    {
        case "grip": c.Grip = value; break;
        case "trigger": c.Trigger = value; break;
        case "stick": c.ThumbStick = value != 0; break;
        case "upper": c.BButton = value != 0; break;
        case "lower": c.AButton = value != 0; break;
        case "hold": hand.Holding = value != 0; break;
        default: throw new FormatException(key);
    }
}

static string Curls(BaseController c)
{
    return string.Join(" ", c._processedThumb, c._processedIndex, c._processedMiddle, c._processedRing, c._processedPinky);
}
