// Stand-in for the game's rig (Il2CppSLZ.Marrow), a device: hands and controllers answer what the
// host sets.
namespace Il2CppSLZ.Marrow
{
    public class BaseController
    {
        public float Grip, Trigger;
        public bool AButton, BButton, ThumbStick;

        // 1 curled, 0 straight
        public float _processedThumb, _processedIndex, _processedMiddle, _processedRing, _processedPinky;

        public float GetGripForce() { return Grip; }
        public float GetPrimaryInteractionButtonAxis() { return Trigger; }
        public bool GetAButton() { return AButton; }
        public bool GetBButton() { return BButton; }
        public bool GetThumbStick() { return ThumbStick; }
    }

    public class Hand
    {
        public BaseController Controller;

        // while the host says the hand holds something
        public bool Holding;

        public bool HasAttachedObject() { return Holding; }
    }
}
