using UnityEngine;

public class Ball : MonoBehaviour
{
    // Touching a red segment ends the round: the ball hides and stops until a revive.
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Enemy")
        {
            GetComponent<Renderer>().enabled = false;
            GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            GameController.Instance.GameOver();
        }
    }
}
