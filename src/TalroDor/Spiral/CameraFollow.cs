/*
 * Moves the camera down to follow a target's height plus OFFSET, keeping x and z fixed. It only
 * moves when the target is lower, so it follows downward only.
 */
using UnityEngine;

namespace TalroDor.Spiral
{
	public class CameraFollow : MonoBehaviour {

    /**
     * Transform of the GameObject to follow
     */
    [SerializeField]
    private Transform transformToFollow;

    [SerializeField]
    private float OFFSET = 1.0f;



    void Update()
    {
        if (transformToFollow.position.y + OFFSET < transform.position.y)
        {
            // The lerp factor 5 × deltaTime closes about a twelfth of the remaining gap per frame
            // at 60 fps (5 / 60 ≈ 0.083).
            transform.position = Vector3.Lerp(transform.position, new Vector3(transform.position.x, transformToFollow.position.y + OFFSET, transform.position.z), 5 * Time.deltaTime);
        }
    }
}

}
