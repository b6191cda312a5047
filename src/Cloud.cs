/*
 * Drifts the object left at 0.25 world units per second and destroys it when it collides with
 * anything tagged DespawnCloud.
 */
using UnityEngine;

public class Cloud : MonoBehaviour
{
    private void Update()
    {
        transform.Translate(Vector2.left * Time.deltaTime * 0.25f);
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.CompareTag("DespawnCloud"))
        {
            Destroy(gameObject);
        }
    }
}
