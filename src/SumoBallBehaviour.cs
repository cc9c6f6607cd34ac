/*
 * Kicks a 2D ball along a Bezier spline and settles the outcome of each shot. PlayShot moves the
 * ball to the spline start and sets playShot, after which FixedUpdate pushes it along the spline
 * every physics step. Any collision clears playShot, and OnCollisionEnter2D then decides by the
 * other object's name or tag whether to score, deduct points, hand the ball to the goalkeeper or
 * put it back next to the character. Points, canKick and the character and ball transforms live on
 * sumoChar and are shared with it, while delayed coroutines reset the ball and clear animator
 * flags.
 */
using System.Collections;
using UnityEngine;

public class SumoBallBehaviour : MonoBehaviour
{

    public BezierSpline spline;
    public float ballForce = 500f;
    public float splineProgress;
    private bool playShot;

    public SumoCharacterController_ctrl sumoChar;
    public SumoSpawnerBehaviour spawner;

    //SFXS
    public GameObject hitFX;
    public AudioSource poleHit;
    public AudioSource goalkeeprHit;
    public AudioSource ballKick;
    public AudioSource goal;
    public AudioClip[] goalkeeperClips;

    void FixedUpdate()
    {
        if (playShot)
        {
            // The push follows the spline's direction at the current progress, not the ball's real
            // position.
            GetComponent<Rigidbody2D>().AddForce(spline.GetDirection(splineProgress) * ballForce);
            // Scaling velocity by .0005 throws away almost all carried speed, so (100, 50) becomes
            // (0.05, 0.025) and the motion comes mainly from each step's fresh force.
            GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x * .0005f, GetComponent<Rigidbody2D>().velocity.y * .0005f);
            // Progress grows by 0.05 per physics step, so it reaches 1 after 20 steps.
            splineProgress = splineProgress + .05f;
        }
    }

    public void PlayShot()
    {
        ballKick.Play();
        // Progress and velocity are reset before playShot is set, so the first FixedUpdate samples
        // the spline at 0 with no leftover speed.
        splineProgress = 0f;
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        transform.position = new Vector2(spline.GetPoint(0).x, spline.GetPoint(0).y);
        GetComponent<TrailRenderer>().time = .25f;
        playShot = true;
    }

    private IEnumerator SpawnWait()
    {
        yield return new WaitForSeconds(1f);
        // The character moves to a random integer x from this range and keeps its y.
        sumoChar.character.position = new Vector2(Random.Range(4, -4), sumoChar.character.position.y);
        // At or left of x = 0 the sprite is flipped and the ball sits 0.2 to its right; otherwise
        // the ball sits 0.2 to its left.
        if(sumoChar.character.position.x <= 0)
        {
            sumoChar.character.GetComponent<SpriteRenderer>().flipX = true;
            sumoChar.ball.position = new Vector2(sumoChar.character.position.x+.2f, sumoChar.character.position.y);
        }
        else
        {
            sumoChar.character.GetComponent<SpriteRenderer>().flipX = false;
            sumoChar.ball.position = new Vector2(sumoChar.character.position.x - .2f, sumoChar.character.position.y);
        }
        
        // Spawning runs only after the character and ball are placed, one second after the goal.
        spawner.Spawn();
    } 


    void OnCollisionEnter2D(Collision2D other)
    {
        // Any contact ends the spline steering, whatever the ball hit.
        playShot = false;
        // The name checks for "goal" and "barrier" run before the tag checks, so an object named
        // "barrier" is handled here even if it also has the "Barrier" tag.
        if (other.gameObject.name == "goal")
        {
            if (GameObject.FindGameObjectWithTag("GoalKeeper") != null)
            {
                GameObject.FindGameObjectWithTag("GoalKeeper").GetComponent<SumoClarenceMovement>().enabled = false;
            }
            goal.Play();
            sumoChar.points = sumoChar.points + 10;
            // A goal sets canKick to false; nothing in this class sets it back.
            sumoChar.canKick = false;
            other.gameObject.GetComponent<Animator>().SetBool("isGoal", true);
            StartCoroutine(StopGoal(other.gameObject.GetComponent<Animator>()));
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
            StartCoroutine(SpawnWait());
        }
        else if (other.gameObject.name == "barrier")
        {
            Instantiate(hitFX, transform.position, Quaternion.identity);
            poleHit.Play();
            StartCoroutine(ResetBall());
        }
        else if (other.gameObject.tag == "Barrier")
        {
            Instantiate(hitFX, transform.position, Quaternion.identity);
            // The int Random.Range excludes its maximum, so only clips 0 and 1 are picked and the
            // array needs at least two entries.
            goalkeeprHit.clip = goalkeeperClips[Random.Range(0, 2)];
            goalkeeprHit.Play();
            other.transform.gameObject.GetComponent<Animator>().SetBool("isHit", true);
            StartCoroutine(StopAnim(other.transform.gameObject.GetComponent<Animator>()));
            // Ten points are removed and the total is clamped at zero, so 5 becomes -5 and then 0.
            sumoChar.points = sumoChar.points - 10;
            if(sumoChar.points < 0)
            {
                sumoChar.points = 0;
            }
            StartCoroutine(ResetBall());
        }
        else if (other.gameObject.tag == "GoalKeeper")
        {
            goalkeeprHit.clip = goalkeeperClips[Random.Range(0, 2)];
            goalkeeprHit.Play();
            other.gameObject.GetComponent<Animator>().SetBool("hasCatch", true);
            other.gameObject.GetComponent<Animator>().SetBool("isMoving", false);
            // On a catch the ball is frozen and hidden instead of reset; MoveAgain clears the
            // catch half a second later.
            other.gameObject.GetComponent<SumoClarenceMovement>().hasTheBall = true;
            StartCoroutine(MoveAgain(other.gameObject.GetComponent<Animator>()));
            sumoChar.points = sumoChar.points - 10;
            if (sumoChar.points < 0)
            {
                sumoChar.points = 0;
            }

            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
            GetComponent<SpriteRenderer>().enabled = false;
        }
        else if(other.gameObject.name == "Outside")
        {
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
            if (sumoChar.character.position.x <= 0)
            {
                 sumoChar.character.GetComponent<SpriteRenderer>().flipX = true;
                sumoChar.ball.position = new Vector2(sumoChar.character.position.x + .2f, sumoChar.character.position.y);
            }
            else
            {
                sumoChar.character.GetComponent<SpriteRenderer>().flipX = false;
                sumoChar.ball.position = new Vector2(sumoChar.character.position.x - .2f, sumoChar.character.position.y);
            }
        }
    }

    private IEnumerator ResetBall()
    {
        yield return new WaitForSeconds(1f);
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        if (sumoChar.character.position.x <= 0)
        {
            sumoChar.character.GetComponent<SpriteRenderer>().flipX = true;
            sumoChar.ball.position = new Vector2(sumoChar.character.position.x + .2f, sumoChar.character.position.y);
        }
        else
        {
            sumoChar.character.GetComponent<SpriteRenderer>().flipX = false;
            sumoChar.ball.position = new Vector2(sumoChar.character.position.x - .2f, sumoChar.character.position.y);
        }
    }

    private IEnumerator StopGoal(Animator other)
    {
        yield return new WaitForSeconds(.25f);
        other.SetBool("isGoal", false);
    }

    private IEnumerator StopAnim(Animator other)
    {
        yield return new WaitForSeconds(.25f);
       
            other.SetBool("isHit", false);
       
    }

    private IEnumerator MoveAgain(Animator other)
    {
        yield return new WaitForSeconds(.5f);
        // The animator can be destroyed during the wait, so it is checked before use.
        if(other != null)
        {
            other.SetBool("hasCatch", false);
            // If the goalkeeper cannot move, it keeps hasTheBall set to true and stays in place.
            if (other.gameObject.GetComponent<SumoClarenceMovement>().canMove)
            {
                other.SetBool("isMoving", true);
                other.gameObject.GetComponent<SumoClarenceMovement>().hasTheBall = false;
            }
            
        }
    }


}
