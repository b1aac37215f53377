// Plain stand-in for the game's classes: its panels, camera, controller and input, each a component
// that runs in the engine's frames. The methods that the plug-in patches are real, called every frame
// and never inlined, so a patch changes what the game does. Visible, TookInput, Wheel and WheelRead
// are how the host drives and reads them.
using System.Runtime.CompilerServices;
using UnityEngine;

public class InventoryGui : MonoBehaviour
{
    public static bool Visible;

    public static bool IsVisible()
    {
        return Visible;
    }

    private void Update()
    {
        Visible ^= ZInput.GetKeyDown(KeyCode.Tab, true);
    }
}

public class Minimap : MonoBehaviour
{
    public static bool Visible;

    public static bool IsOpen()
    {
        return Visible;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update()
    {
        Visible ^= ZInput.GetKeyDown(KeyCode.M, true);
    }
}

public class Menu : MonoBehaviour
{
    public static bool Visible;

    public static bool IsVisible()
    {
        return Visible;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update()
    {
        Visible ^= ZInput.GetKeyDown(KeyCode.Escape, true);
    }
}

public class StoreGui
{
    public static bool Visible;

    public static bool IsVisible()
    {
        return Visible;
    }
}

public class Console
{
    public static bool Visible;

    public static bool IsVisible()
    {
        return Visible;
    }
}

public class TextInput
{
    public static bool Visible;

    public static bool IsVisible()
    {
        return Visible;
    }
}

public class Chat
{
    public static Chat instance;

    public bool Focus { get; set; }

    public bool HasFocus()
    {
        return Focus;
    }
}

public class GameCamera : MonoBehaviour
{
    // The wheel that the camera read for its zoom in the last frame.
    public float WheelRead { get; private set; }

    private void Update()
    {
        UpdateMouseCapture();
        WheelRead = ZInput.GetMouseScrollWheel();
    }

    // While the player plays, the cursor is locked and hidden.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateMouseCapture()
    {
        ZCursor.LockState = CursorLockMode.Locked;
        ZCursor.visible = false;
    }
}

public class PlayerController : MonoBehaviour
{
    // Whether movement took input in the last frame.
    public bool TookInput { get; private set; }

    private void Update()
    {
        TookInput = TakeInput();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool TakeInput()
    {
        return true;
    }
}

public static class ZInput
{
    // The wheel the host turned for this frame.
    public static float Wheel;

    public static bool GetKeyDown(KeyCode key, bool logWarning = true)
    {
        return Input.GetKeyDown(key);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static float GetMouseScrollWheel()
    {
        return Internal_GetMouseScrollWheel();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static float Internal_GetMouseScrollWheel()
    {
        return Wheel;
    }
}

public static class ZCursor
{
    public static CursorLockMode LockState { get; set; }
    public static bool visible { get; set; }

    public static void Show()
    {
        visible = true;
    }
}
