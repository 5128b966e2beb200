/*
 * Holds enums and one interface from an older input/output layer, most of them marked Obsolete,
 * plus the display-mode enum that stays in use. ActualDeviceType, DS_Protocol and InputType sit in
 * the old region but carry no Obsolete attribute, so using them raises no compiler warning. Types
 * only: nothing here holds state or runs logic.
 */
using System;
using UnityEngine;


namespace MultiplyChannel
{
    [Obsolete("This Enum is part of Old Input/Output System, the Old One has been Discard")]
    public enum DeviceType
    {
        ART,
        Oculus,
        HTCVive,
        GamePad,
        CustomSetting,
        MouseAndKeyboard
    }
    #region old discard code

    public enum ActualDeviceType
    {
        /// <summary>
        /// Numbering starts at 1, so a default-initialised value of 0 matches no named member.
        /// </summary>
        GamePad = 1,
        KeyMouse = 2,
        HTC = 3,
        Oculus = 4,
        ART = 5,
        Custom = 6,
        VRPN = 7
    }

    /// <summary>
    /// for user
    /// </summary>
    [Obsolete("This Enum is part of Old Input/Output System, the Old One has been Discard")]
    public enum CAxisCode
    {
        /// <summary>
        /// None is -1, so Axis0 gets 0 and each AxisN equals N; the button and tracker codes below
        /// follow the same pattern.
        /// </summary>
        None = -1,
        Axis0,
        Axis1,
        Axis2,
        Axis3,
        Axis4,
        Axis5,
        Axis6,
        Axis7,
        Axis8,
        Axis9
    }

    /// <summary>
    /// for user
    /// </summary>
    [Obsolete("This Enum is part of Old Input/Output System, the Old One has been Discard")]
    public enum CButtonCode
    {
        None = -1,
        FuncButton0,
        FuncButton1,
        FuncButton2,
        FuncButton3,
        FuncButton4,
        FuncButton5,
        FuncButton6,
        FuncButton7,
        FuncButton8,
        FuncButton9
    }

    /// <summary>
    /// for user
    /// </summary>
    [Obsolete("This Enum is part of Old Input/Output System, the Old One has been Discard")]
    public enum CTrackerCode
    {
        None = -1,
        Tracker0,
        Tracker1,
        Tracker2,
        Tracker3,
        Tracker4,
        Tracker5,
        Tracker6,
        Tracker7,
        Tracker8,
        Tracker9
    }

    [Obsolete("This interface is part of Old Input/Output System, the Old One has been Discard")]
    public interface IStreamable
    {
        /// <summary>
        /// ToStream produces bytes, while FromStream reads from the slice of data given by offset
        /// and len and returns an int.
        /// </summary>
        byte[] ToStream();
        int FromStream(byte[] data, int offset, int len);
        int StreamSize();
    }

    enum DS_Protocol
    {
        /// <summary>
        /// SwapEyes is 0xAE86 (44678), and each member after it counts up by one, so Curvature is
        /// 44682.
        /// </summary>
        SwapEyes = 0xAE86,
        EyesDistance,
        EyesFocalLength,
        ControlData,
        Curvature
    }

    enum InputType
    {
        /// <summary>
        /// Button is 1 and the rest count up to RemoteDevice at 5; zero is not a named member.
        /// </summary>
        Button = 1,
        Tracker,
        Analog,
        Sync,
        RemoteDevice
    }

    [Obsolete("This Enum is part of Old Input/Output System, the Old One has been Discard")]
    public enum KeyState
    {
        /// <summary>
        /// These values match ButtonGroup.State: 0 idle, 1 down, 2 up, 3 hold.
        /// </summary>
        None = 0,
        Down = 1,
        Up = 2,
        Hold = 3
    }

    [Obsolete("This Enum is part of Old Input/Output System, the Old One has been Discard")]
    public enum OperateManager
    {
        Tracker = 0,
        Keycode,
        Axiscode
    }

    [Obsolete]
    public enum button
    {
        X = 0,
        Y,
        A,
        B
    }

    [Obsolete]
    public enum state
    {
        none = 0,
        down,
        up
    }
    #endregion

    public enum MCE_DisplayMode
    {
        /// <summary>
        /// Normal is zero, so an unset mode is the non-stereo one.
        /// </summary>
        Normal = 0,
        ActiveStereo,
        PassiveStereo
    }
}
