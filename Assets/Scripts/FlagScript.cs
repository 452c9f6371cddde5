using UnityEngine;

public class FlagScript : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Initial fall speed when the chicken dies.")]
    private float fallSpeed = 0.5f;
    public bool IsShooted;
    /// <summary>
    /// Detaches to the grandparent so the flag falls independently of its current parent.
    /// </summary>
    public void Shooted()
    {
        if (!IsShooted)
        {
            // Requires a parent with its own parent; at the top level transform.parent is null and
            // this throws.
            transform.SetParent(transform.parent.parent);
            IsShooted = true;
        }
    }
    private void Update()
    {
        if (IsShooted)
        {
            transform.Translate(new Vector3(0, VerticalMovement(), 0));
        }
    }
    private float VerticalMovement()
    {
        return -1f * fallSpeed * Time.deltaTime;
    }

    /// <summary>
    /// Disabling destroys the flag rather than pooling it.
    /// </summary>
    private void OnDisable()
    {
        Destroy(gameObject);
    }
}
