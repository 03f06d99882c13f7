// Stand-in for BoneLib: the player's hands and BoneMenu's pages, whose elements are pressed as the
// in-game menu presses them.
using System;
using System.Collections.Generic;
using Il2CppSLZ.Marrow;
using UnityEngine;

namespace BoneLib
{
    public static class Player
    {
        // The rig's hands; the host sets them.
        public static Hand LeftHand, RightHand;
    }
}

namespace BoneLib.BoneMenu
{
    public class Element
    {
        public string Name;

        // A bool or an enum; null for a page or a function.
        public object Value;

        public Action Press = delegate () { };
    }

    public class Page : Element
    {
        public static readonly Page Root = new Page();

        public readonly List<Element> Elements = new List<Element>();

        public Page CreatePage(string name, Color color, int maxElements, bool createLink)
        {
            return Add(new Page { Name = name });
        }

        public void CreateBool(string name, Color color, bool value, Action<bool> callback)
        {
            Element e = Add(new Element { Name = name, Value = value });
            e.Press = delegate () { e.Value = !(bool)e.Value; callback((bool)e.Value); };
        }

        // A press steps to the next value of the enum's type, wrapping to the first.
        public void CreateEnum(string name, Color color, Enum value, Action<Enum> callback)
        {
            Element e = Add(new Element { Name = name, Value = value });
            e.Press = delegate ()
            {
                Array all = Enum.GetValues(value.GetType());
                e.Value = all.GetValue((Array.IndexOf(all, e.Value) + 1) % all.Length);
                callback((Enum)e.Value);
            };
        }

        public void CreateFunction(string name, Color color, Action callback)
        {
            Add(new Element { Name = name, Press = callback });
        }

        private T Add<T>(T e) where T : Element
        {
            Elements.Add(e);
            return e;
        }
    }
}
