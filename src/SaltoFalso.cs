using UnityEngine;

public class SaltoFalso : MonoBehaviour
{
    [SerializeField] private float speed = 10f;
    public Transform target;

    void Update()
    {
        if (target == null) return;

        Vector3 direction = target.position - transform.position;
        // Height is ignored, so movement stays horizontal.
        direction.y = 0; 

        // Stops once horizontally on the target.
        if (direction.sqrMagnitude < 0.0001f) return;

        float distancia = direction.magnitude;
        direction.Normalize();

        // The last step is cut to the distance left, so it stops on the target instead of passing it.
        transform.position += direction * Mathf.Min(speed * Time.deltaTime, distancia);
    }
}
