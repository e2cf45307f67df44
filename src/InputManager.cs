/*
 * Turns swipes, WASD keys and button calls into direction signals. Swipes from SwipeManager, keys
 * read in Update and the public Move methods all go through OnSwipeDetected, which drops input
 * while InputEnabled is false and otherwise raises SignalProvider.OnInputReceived with one of four
 * directions, folding diagonals into them. SetInputEnable works as a single-owner lock: the caller
 * that disabled input is the only one whose enable call takes effect.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class InputManager : Singleton<InputManager>
{
    public SwipeManager SwipeManager;

    [Tooltip("Should be set to disabled, Player OnCollision/OnMovementFinish should turn it on")] 
    public bool InputEnabled = true;

    private string m_RegisteredName;

    /// <summary>
    /// Example: "Player" disables input, then "UI" asks to enable and is ignored, then "Player"
    /// enables it again. A disable call while already disabled keeps the first owner.
    /// </summary>
    public void SetInputEnable(bool i_IsEnabled, string i_RegisterName)
    {
        if (InputEnabled && !i_IsEnabled)
        {
            InputEnabled = false;
            m_RegisteredName = i_RegisterName;
        }
        else if (!InputEnabled && i_IsEnabled && i_RegisterName == m_RegisteredName)
        {
            InputEnabled = true;
        }
    }

    void Start()
    {
        if (SwipeManager == null)
        {
            SwipeManager = GetComponent<SwipeManager>();
        }
        // Removing a new delegate instance in OnDestroy still works, because delegates compare
        // equal by target and method.
        SwipeManager.OnSwipeDetected += new SwipeManager.OnSwipeDetectedHandler(OnSwipeDetected);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        SwipeManager.OnSwipeDetected -= new SwipeManager.OnSwipeDetectedHandler(OnSwipeDetected);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            OnSwipeDetected(Swipe.Left);
        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            OnSwipeDetected(Swipe.Right);
        }
        if (Input.GetKeyDown(KeyCode.W))
        {
            OnSwipeDetected(Swipe.Up);
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            OnSwipeDetected(Swipe.Down);
        }
        // Each press negates global gravity, so a downward vector becomes upward and back.
        if (Input.GetKeyDown(KeyCode.V))
        {
            Physics.gravity *= -1;
        }
    }

    private void OnSwipeDetected(Swipe direction)
    {
        if (!InputEnabled)
        {
            return;
        }

        // Each diagonal maps to one of its two parts: UpLeft to Left, UpRight to Up, DownLeft to
        // Down and DownRight to Right; None and unknown values send nothing.
        switch (direction)
        {
            case Swipe.None:
                break;
            case Swipe.Up:
                SignalProvider.OnInputReceived.InvokeSafe(Enums.eDirection.Up);
                break;
            case Swipe.Down:
                SignalProvider.OnInputReceived.InvokeSafe(Enums.eDirection.Down);

                break;
            case Swipe.Left:
                SignalProvider.OnInputReceived.InvokeSafe(Enums.eDirection.Left);
                break;
            case Swipe.Right:
                SignalProvider.OnInputReceived.InvokeSafe(Enums.eDirection.Right);
                break;
            case Swipe.UpLeft:
                SignalProvider.OnInputReceived.InvokeSafe(Enums.eDirection.Left);
                break;
            case Swipe.UpRight:
                SignalProvider.OnInputReceived.InvokeSafe(Enums.eDirection.Up);
                break;
            case Swipe.DownLeft:
                SignalProvider.OnInputReceived.InvokeSafe(Enums.eDirection.Down);
                break;
            case Swipe.DownRight:
                SignalProvider.OnInputReceived.InvokeSafe(Enums.eDirection.Right);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// These Move methods pass through the same InputEnabled gate as swipes and keys.
    /// </summary>
    public void MoveLeft()
    {
        OnSwipeDetected(Swipe.Left);
    }

    public void MoveRight()
    {
        OnSwipeDetected(Swipe.Right);
    }

    public void MoveUp()
    {
        OnSwipeDetected(Swipe.Up);
    }

    public void MoveDown()
    {
        OnSwipeDetected(Swipe.Down);
    }
}
