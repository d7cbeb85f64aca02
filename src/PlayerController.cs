using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Drives the current body: WASD moves it on the ground plane; an enemy body also aims at the
/// ground point under the mouse and attacks with the left button, its special with the right.
/// </summary>
public class PlayerController : MonoBehaviour
{
    [SerializeField] private EntityBase body;

    public void ChangeBody(EntityBase newBody)
    {
        body = newBody;
        body.OnBodyChange();
    }

    private void Update()
    {
        if (body == null) return;

        Keyboard kb = Keyboard.current;
        Vector3 dir = Vector3.zero;
        if (kb != null)
        {
            if (kb[Key.W].isPressed) dir.z += 1;
            if (kb[Key.S].isPressed) dir.z -= 1;
            if (kb[Key.D].isPressed) dir.x += 1;
            if (kb[Key.A].isPressed) dir.x -= 1;
        }
        body.Move(dir.normalized);

        Mouse mouse = Mouse.current;
        if (!(body is Enemy enemy) || mouse == null || Camera.main == null) return;

        // Punto del suelo bajo el mouse
        Ray ray = Camera.main.ScreenPointToRay(mouse.position.ReadValue());
        if (new Plane(Vector3.up, Vector3.zero).Raycast(ray, out float enter))
            enemy.MousePosition = ray.GetPoint(enter);

        Vector3 aim = enemy.MousePosition - enemy.transform.position;
        aim.y = 0;
        if (mouse.leftButton.wasPressedThisFrame) enemy.Attack(aim.normalized);
        if (mouse.rightButton.wasPressedThisFrame) enemy.Special(aim.normalized);
    }
}
