/*
 * Moves the camera after each frame's updates to stay cameraOffsetY above the object named Ball,
 * keeping x and fixing z at -10.
 */
using UnityEngine;

public class SmoothCameraFollow : MonoBehaviour
{
    public float FollowSpeed;
    public float cameraOffsetY;
    private GameObject ball;

    void Start ()
    {
        ball = GameObject.Find("Ball");
    }
	
	void Update () {
		
	}

    private void LateUpdate()
    {
        if (ball)
        {
            var newCameraPos = new Vector3(transform.position.x, ball.transform.position.y - cameraOffsetY, -10f);
            // The camera only moves down and never follows the ball back up.
            if(newCameraPos.y < transform.position.y)
            {
                transform.position = newCameraPos;
            }
        }
    }
}
