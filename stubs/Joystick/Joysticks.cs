// Stands for the on-screen joysticks of a joystick pack (LeftJoystick moves, RightJoystick aims): a working replacement.
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class JoystickBase : MonoBehaviour, IDragHandler, IPointerUpHandler
{
    // How far, in screen units, the pointer goes from the centre for a full push.
    public float radius = 100f;
    private Vector3 direction = Vector3.zero;

    // x is right, y is up on the screen; the length is at most 1.
    public Vector3 GetInputDirection()
    {
        return direction;
    }

    public virtual void OnDrag(PointerEventData ped)
    {
        Vector3 offset = new Vector3(ped.position.x - transform.position.x, ped.position.y - transform.position.y, 0) / radius;
        direction = offset.magnitude > 1f ? offset.normalized : offset;
    }

    public virtual void OnPointerUp(PointerEventData ped)
    {
        PointerUp();
    }

    public void PointerUp()
    {
        direction = Vector3.zero;
    }
}

public class LeftJoystick : JoystickBase { }

public class RightJoystick : JoystickBase { }
