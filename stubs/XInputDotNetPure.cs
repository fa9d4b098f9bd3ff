// Stand-in for the XInputDotNetPure gamepad library: there is no pad here, so the rumble motors are
// two levels that are kept and printed when they change.
using UnityEngine;

namespace XInputDotNetPure
{
    public enum PlayerIndex { One, Two, Three, Four }

    public static class GamePad
    {
        public static float left_motor;
        public static float right_motor;

        public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            if (leftMotor != left_motor || rightMotor != right_motor)
            {
                left_motor = leftMotor;
                right_motor = rightMotor;
                Engine.Print("rumble " + Engine.F(leftMotor) + " " + Engine.F(rightMotor));
            }
        }
    }
}
