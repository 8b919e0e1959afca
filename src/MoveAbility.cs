/*
 * Moves the animal in each Act from moveDirection: x turns it, y drives it forward or back, scaled
 * by the speeds and refreshTime. Backward input is damped and the vector clamped to length 1
 * before moving, and then the animator parameters follow it. Update separately estimates speed
 * from the change in position to start or stop the move sound.
 */
using UnityEngine;

public class MoveAbility : PassiveAbility
{

    public float moveSpeed = 1f;


    public Vector3 moveDirection;
    public float speedMultiplyer = 1f;

    public float rotateSpeed = 90f;
    public bool acceptVelocity;
    public float maxMoveBackSpeed = 0.3f;




    public AudioClip moveSound;








    private bool moveSoundPlaying;
    private Vector3 lastPosition;
    private float velocity;





    protected override void Start()
    {
        base.Start();
        
    }

    public override void Act()
    {
        base.Act();
        CheckMoveDirection();

        Move();


        UpdateAnimation();



    }

    protected virtual void Update()
    {

        if (moveSound != null)
        {
            // The squared distance moved is divided by refreshTime. Sound starts above 0.3 and
            // stops below 0.2, and the gap between the two keeps it from toggling each frame.
            velocity = (lastPosition - animal.transform.position).sqrMagnitude / refreshTime;
            if (velocity > 0.3f)
            {
                if (moveSoundPlaying == false)
                {
                    animal.audioSource.PlayOneShot(moveSound,10f);
                    moveSoundPlaying = true;
                }

            }
            else if (velocity < 0.2f)
            {
                if (animal.audioSource.isPlaying && moveSoundPlaying)
                {
                    moveSoundPlaying = false;
                    animal.audioSource.Stop();
                }

            }

        }

        lastPosition = animal.transform.position;
    }

    protected virtual void Move()
    {
        animal.transform.Translate(Vector3.forward * moveDirection.y * moveSpeed * speedMultiplyer * refreshTime);
        animal.transform.Rotate(Vector3.up * moveDirection.x * rotateSpeed * refreshTime);
    }

    protected virtual void CheckMoveDirection()
    {
        if (moveDirection.y < 0)
        {
            // Example: an input of -1 with the default of 0.3 becomes -0.3.
            moveDirection.y *= maxMoveBackSpeed;
        }


        if (moveDirection.magnitude > 1f)
        {
            moveDirection.Normalize();
        }
    }



    protected void UpdateAnimation()
    {
        // moveForward eases toward the target at a rate of 12 times deltaTime, while rotate is set
        // directly.
        float value = Mathf.Lerp(animal.animator.GetFloat("moveForward"), moveDirection.y * speedMultiplyer, Time.deltaTime * 12f);
        animal.animator.SetFloat("moveForward", value);
        animal.animator.SetFloat("rotate", moveDirection.x);
    }
}
