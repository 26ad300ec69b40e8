using UnityEngine;

public class BasePropulsion : MonoBehaviour {
    //Marks whether or not the bullet moves straight ahead
    //Must be overloaded with bool function in child script
    public bool isLinear = true;

    //This vector is used to play the movement of the projectile. This vector is changed every frame in a function set by Bezier Movement or Linear Movement
    //Note: Linear movement only sets the direction of this vector at the moment of creation. It does not redirect its movement if the projectile moves off course.
    [HideInInspector]
    public Vector3 movementDir;

    //Spin speed of projectile around its z-axis
    public int rotationSpeed;

    //Finds the position of the enemy, including their height.
    protected Vector3 targetPt;

    //Adjusts the height of the enemy
    private float yHeight;

    /// <summary>
    /// Units per second along movementDir, in the projectile's local space.
    /// </summary>
    public float projectileSpeed;

    //Timer for bullet
    private float bulletTracker;

    //This initilization script is shared by any and all projectiles
    public virtual void initialize_propulsion(Vector3 targetPoint)
    {
        //Sets the vector to move forward, to allow it to move away from shooter
        movementDir = Vector3.forward;
        // This sets a five-second lifetime. A subclass that skips this call but runs base.Update
        // is destroyed on its first frame, because bulletTracker stays 0.
        bulletTracker = Time.time + 5;
    }

    public virtual void Start() { }

    //Since unique projectiles share a bulltet tracker and movement script, I have placed them in the base. These are constants for all projectiles in the game.
    public virtual void Update()
    {
        //Spins the object on the z-axis
        if (rotationSpeed > 0)
            transform.Rotate(0, 0, rotationSpeed * Time.deltaTime);

        //Moves the projectile forwards via its vector3
        transform.Translate(movementDir * projectileSpeed * Time.deltaTime);

        //Destroys bullet if it has not hit anything within a set time limit
        if (bulletTracker < Time.time)
        {
            Destroy(this.gameObject);
        }
    }
}
