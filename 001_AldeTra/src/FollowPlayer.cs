using UnityEngine;

/// <summary>
/// Follows the target with an offset; a null or destroyed target leaves it where it is.
/// </summary>
public class FollowPlayer : MonoBehaviour
{
    public Transform follow;
    public Vector3 offset;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (follow != null)
        {
            transform.position = follow.transform.position + offset;
        }
    }

    public void SetFollow(Transform player)
    {
        follow = player;
    }
}
