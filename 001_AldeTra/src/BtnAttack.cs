/*
 * Passes drags to the right joystick, and on release fires an auto attack only if no drag happened
 * since the last release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BtnAttack : MonoBehaviour, IDragHandler, IPointerClickHandler, IPointerUpHandler
{
    public RightJoystick joystick;
    public bool click;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public virtual void OnDrag(PointerEventData ped)
    {
        // A drag clears the flag, so releasing after aiming does not also auto attack.
        click = false;
        joystick.OnDrag(ped);

    }
    public virtual void OnPointerClick(PointerEventData ped)
    {
        joystick.PointerUp();
        click = true;
    }

    public virtual void OnPointerUp(PointerEventData ped)
    {
        if (click)
        {
            GameController.gameController.playerController.AutoAttack();
        }
        joystick.PointerUp();
        // The flag is reset, so the next plain tap counts again.
        click = true;
    }
}
