/*
 * Lets each hand hold one of four preset finger poses, chosen with a controller button or from a
 * BoneMenu page and kept in preferences-backed settings. OnUpdate reads the chosen button on each
 * hand's controller: a tap steps that hand's sign and a long hold clears it. Apply then overwrites
 * the controller's processed finger curls with the sign's pose in the Update, LateUpdate and
 * FixedUpdate loops. The per-hand arrays use index 0 for the left hand and 1 for the right.
 */
using System;
using BoneLib.BoneMenu;
using Il2CppSLZ.Marrow;
using MelonLoader;
using UnityEngine;

[assembly: MelonInfo(typeof(WigglesHandSigns.HandSignsMod), "Hand Signs", "1.0.0", "Wiggles")]

namespace WigglesHandSigns
{
    /// <summary>
    /// Selects the condition Showing checks before a pose is applied. The stored string falls back
    /// to Fist if it does not parse.
    /// </summary>
    public enum ShowWhen { Fist, GripOnly, Always }
    public enum SignButton { StickClick, UpperButton, LowerButton }

    /// <summary>
    /// The order matters: each value's integer indexes Curls, and tapping steps through all five
    /// values in this order, wrapping back to None.
    /// </summary>
    public enum Sign
    {
        None, Rock, Peace, MiddleFinger, CallMe
    }

    public class HandSignsMod : MelonMod
    {
        /// <summary>
        /// The sign currently chosen for each hand; None means Apply leaves that hand's curls
        /// alone.
        /// </summary>
        private static readonly Sign[] _sign = new Sign[2];
        /// <summary>
        /// The button state from the previous OnUpdate, used to detect the frame a press starts and
        /// the frame it is released.
        /// </summary>
        private static readonly bool[] _wasDown = new bool[2];

        private static MelonPreferences_Entry<bool> _on;
        private static MelonPreferences_Entry<string> _button;

        public override void OnInitializeMelon()
        {
            MelonPreferences_Category cat = MelonPreferences.CreateCategory("WigglesHandSigns");
            _on = cat.CreateEntry("Enabled", true, "Hand signs on");
            _button = cat.CreateEntry(
                "Button", SignButton.StickClick.ToString(),
                "StickClick, UpperButton (B/Y) or LowerButton (A/X)");
            _show = cat.CreateEntry(
                "ShowWhen", ShowWhen.Fist.ToString(),
                "Fist (grip + trigger), GripOnly or Always");

            BuildMenu();
        }

        private static MelonPreferences_Entry<string> _show;

        private static ShowWhen CurrentShow
        {
            get
            {
                return Enum.TryParse(_show.Value, out ShowWhen v) ? v : ShowWhen.Fist;
            }
        }

        // tap cycles, holding past HoldToClear clears and it stays clear until
        // released, so a long hold never starts cycling
        private static readonly float[] _downAt = new float[2];
        private static readonly bool[] _heldOff = new bool[2];
        private const float HoldToClear = 0.6f;

        // processed curls: thumb index middle ring pinky
        private static readonly float[][] Curls = new float[][]
        {
            null,
            new[] { 1f, 0f, 1f, 1f, 0f },   // Rock
            new[] { 1f, 0f, 0f, 1f, 1f },   // Peace
            new[] { 1f, 1f, 0f, 1f, 1f },   // MiddleFinger
            new[] { 0f, 1f, 1f, 1f, 0f },   // CallMe
        };

        /// <summary>
        /// Fist needs grip force above 0.6 and trigger axis above 0.5. A grip of 0.7 with a trigger
        /// of 0.3 shows the pose only under GripOnly.
        /// </summary>
        private static bool Showing(BaseController c)
        {
            switch (CurrentShow)
            {
                case ShowWhen.GripOnly: return c.GetGripForce() > 0.6f;
                case ShowWhen.Always: return true;
                default: return c.GetGripForce() > 0.6f && c.GetPrimaryInteractionButtonAxis() > 0.5f;
            }
        }

        private void BuildMenu()
        {
            Page root = Page.Root.CreatePage(
                "Hand Signs", new Color(1f, 0.75f, 0.30f), 0, true);

            // Turning the mod off resets both hands to None, so re-enabling starts with no pose.
            root.CreateBool("Enabled", Color.white, _on.Value, delegate (bool v)
            {
                _on.Value = v;
                if (!v) { _sign[0] = Sign.None; _sign[1] = Sign.None; }
            });

            root.CreateEnum("Button", Color.white, CurrentButton,
                delegate (Enum v) { _button.Value = v.ToString(); });

            root.CreateEnum("Show When", Color.white, CurrentShow,
                delegate (Enum v) { _show.Value = v.ToString(); });

            // The hand pickers always open on None rather than the current sign, and picking
            // writes straight into _sign.
            root.CreateEnum("Left Hand", Color.cyan, Sign.None,
                delegate (Enum v) { _sign[0] = (Sign)v; });

            root.CreateEnum("Right Hand", Color.cyan, Sign.None,
                delegate (Enum v) { _sign[1] = (Sign)v; });

            root.CreateFunction("Clear Both", Color.red,
                delegate () { _sign[0] = Sign.None; _sign[1] = Sign.None; });
        }

        private static SignButton CurrentButton
        {
            get
            {
                return Enum.TryParse(_button.Value, out SignButton v) ? v : SignButton.StickClick;
            }
        }

        /// <summary>
        /// UpperButton reads the B button and LowerButton the A button on whichever hand's
        /// controller is passed in.
        /// </summary>
        private static bool Pressed(BaseController c)
        {
            switch (CurrentButton)
            {
                case SignButton.UpperButton: return c.GetBButton();
                case SignButton.LowerButton: return c.GetAButton();
                default: return c.GetThumbStick();
            }
        }

        public override void OnUpdate()
        {
            if (_on == null || !_on.Value)
            {
                return;
            }

            try
            {
                for (int i = 0; i < 2; i++)
                {
                    Hand hand = HandOf(i);
                    BaseController c = hand != null ? hand.Controller : null;

                    if (c == null)
                    {
                        continue;
                    }

                    bool down = Pressed(c);

                    // On the first frame of a press, record the start time and reset the hold
                    // flag, so each press is timed on its own.
                    if (down && !_wasDown[i])
                    {
                        _downAt[i] = Time.unscaledTime;
                        _heldOff[i] = false;
                    }

                    // Held for 0.6 s or longer, the sign clears once, and _heldOff blocks the
                    // release from also cycling.
                    if (down && !_heldOff[i] && Time.unscaledTime - _downAt[i] >= HoldToClear)
                    {
                        _sign[i] = Sign.None;
                        _heldOff[i] = true;
                    }

                    // A release after a short press cycles the sign unless the hand is holding an
                    // object. For example, CallMe (4) becomes (4 + 1) % 5 = 0, which is None.
                    if (!down && _wasDown[i] && !_heldOff[i] && !hand.HasAttachedObject())
                    {
                        _sign[i] = (Sign)(((int)_sign[i] + 1) % 5);
                    }

                    _wasDown[i] = down;
                }
            }
            catch
            {
            }

            Apply();
        }

        public override void OnLateUpdate()
        {
            Apply();
        }

        public override void OnFixedUpdate()
        {
            Apply();
        }

        /// <summary>
        /// Skips hands with no sign, hands holding an object and hands not meeting the ShowWhen
        /// condition. Otherwise it writes the five curl values from Curls onto the controller's
        /// processed fields.
        /// </summary>
        private static void Apply()
        {
            if (_on == null || !_on.Value)
            {
                return;
            }

            try
            {
                for (int i = 0; i < 2; i++)
                {
                    if (_sign[i] == Sign.None)
                    {
                        continue;
                    }

                    Hand hand = HandOf(i);

                    if (hand == null || hand.HasAttachedObject())
                    {
                        continue;
                    }

                    BaseController c = hand.Controller;

                    if (c == null || !Showing(c))
                    {
                        continue;
                    }

                    // The None slot of Curls is null, but it is never read here, because None was
                    // skipped above.
                    float[] fingers = Curls[(int)_sign[i]];

                    c._processedThumb = fingers[0];
                    c._processedIndex = fingers[1];
                    c._processedMiddle = fingers[2];
                    c._processedRing = fingers[3];
                    c._processedPinky = fingers[4];
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 0 maps to the left hand. Any other value maps to the right hand.
        /// </summary>
        private static Hand HandOf(int side)
        {
            return side == 0 ? BoneLib.Player.LeftHand : BoneLib.Player.RightHand;
        }
    }
}
