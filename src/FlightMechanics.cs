using UnityEngine;

public class FlightMechanics : MonoBehaviour
{
    /// <summary>
    /// These init values apply only to the space-bar test throw.
    /// </summary>
    public float initVelocity; // m/s
    public float initPitch; // degrees
    public float initRoll; // degrees
    public float initYawVelocity; // int: rad/s from slow turning (-40) to fast turning (+40)
    private const float gravityMagnitude = 1.71675f;
    private const float diameter = 0.21f; // disc diameter (meters)

    private Rigidbody rigidbody;
    private bool isReleased;
    private Vector3 force;
    private Vector3 angularVelocity;

    private int counter;
    private bool keyDown;

    public void Awake() {
        // Initial startup loading. Occurs at same time as Start() function,
        // but all Awake() functions are called before Start().
        rigidbody = GetComponent<Rigidbody>();
        counter = 0;
    }

    public void FixedUpdate() {
        if (Input.GetKey(KeyCode.Space)) {
            keyDown = true;
        }
        if (keyDown && !Input.GetKey(KeyCode.Space)) {
            // space bar is released. throwing logic happens
            keyDown = false;
            isReleased = true;

            // constant initial values
            transform.Rotate(initPitch, 0f, initRoll);
            rigidbody.velocity = Vector3.forward * initVelocity;
            angularVelocity = new Vector3(0f, initYawVelocity, 0f);
        } 
        // Each physics step applies lift, drag and curve, rotates by the stored yaw spin, and
        // decays that spin by 0.1%.
        if (isReleased) {
            // until disc lands, calculate forces exerted on the disc.
            // calculate force based on angle of attack and curve. 
            force = Vector3.zero;
            Vector3 velocity = rigidbody.velocity;
            velocity.y = 0;
            // angularVelocity is in rad/s and Rotate takes degrees, hence Rad2Deg.
            transform.Rotate(angularVelocity * Mathf.Rad2Deg * Time.deltaTime);
            float angleOfAttack, angleOfCurve;
            Vector3 torque;

            // Get angle of attack.
            CalculateAngles(out angleOfAttack, out angleOfCurve, velocity);

            // Calculate lift, drag, and curve based on angles of attack and curve.
            force = CalculateForces(velocity, angleOfAttack, angleOfCurve);
            rigidbody.AddForce(force);

            // Add additional torque based on flap up
            if (counter % 30 == 0) {
                torque = CalculateRollTorque(angularVelocity.y);
                rigidbody.AddTorque(torque);
            }
            angularVelocity = angularVelocity * 0.999f;
            counter++;
        }

    }

    public void ReleaseDisc(bool release) {
        isReleased = release;
    }

    public void SetAngularVelocity(Vector3 velocity) {
        angularVelocity = velocity;
    }

    public Vector3 GetForce() {
        return force;
    }

    public Vector3 GetAngularVelocity() {
        return angularVelocity;
    }

    private void CalculateAngles(out float angleOfAttack, out float angleOfCurve, Vector3 direction) {
        angleOfAttack = CalculateAngleOfAttack(direction);
        angleOfCurve = CalculateAngleOfCurve(direction);
    }

    /// <summary>
    /// Returns radians from 0 to pi/2. A zero horizontal velocity gives 0/0, which is NaN.
    /// </summary>
    private float CalculateAngleOfAttack(Vector3 direction) {
        // Calculates the angle of attack, or angle between the velocity direction and the rotation direction (flap up).
        float num = Mathf.Abs(Vector3.Dot(direction, transform.up));
        float den = direction.magnitude * transform.up.magnitude;
        return Mathf.Asin(num / den);
    }

    private float CalculateAngleOfCurve(Vector3 direction) {
        // Calculates the angle around the throw axis, the angle by which the frisbee is horizontally displaced.
        Vector3 planeNormal = Vector3.Cross(direction, Vector3.up);
        float normalMagnitude = planeNormal.magnitude;
        float upMagnitude = transform.up.magnitude;
        return Mathf.Asin(Mathf.Abs(Vector3.Dot(planeNormal, transform.up)) / (normalMagnitude * upMagnitude));
    }

    private Vector3 CalculateRollTorque(float yawVelocity) {
        // Calculates the value of the torque applied due to flap up. Flap up imparts a vertical torque and a slight roll torque.
        float scalar;
        Vector3 torqueDirection = rigidbody.velocity.normalized;
        torqueDirection = torqueDirection.normalized;
        // The torque falls off with the cube of the spin and is clamped to ±0.1. For example, a
        // yaw of 2 gives 0.125, clamped to 0.1.
        scalar = 1 / Mathf.Pow(yawVelocity, 3);
        scalar = Mathf.Max(scalar, -0.1f);
        scalar = Mathf.Min(scalar, 0.1f);
        return torqueDirection * scalar;
    }

    private Vector3 CalculateForces(Vector3 direction, float angleOfAttack, float angleOfCurve) {
        // Calculates lift, drag, and curve forces exerted on the disc.
        Vector3 lift = CalculateLift(angleOfAttack, angleOfCurve);
        // Caps the lift from the helper at 0.1 upward, and the helper adds a large downward weight
        // term. The result is a net force, not lift alone.
        if (lift.y > 0.1f) {
            lift.y = 0.1f;
        }

        Vector3 drag = CalculateDrag(angleOfAttack, angleOfCurve);
        Vector3 curve = CalculateCurve(direction, angleOfCurve);

        return lift + drag + curve;
    }

    private Vector3 CalculateLift(float angleOfAttack, float angleOfCurve) {
        // Lift = (2.4 * p * S * (V)^0.4 + ln(aoc + acu + 1) ) / 3, slug/ft
        // Lift2 = (1.2 * pho * diameter * (V)^0.4 + ln(aoa + aoc + 1)) / 3 , newton
        Vector3 massForce, lift;
        Vector3 velocity = rigidbody.velocity;
        velocity.y = 0;
        // Grows with horizontal speed. For example, 20 m/s gives 2.4 * 20^0.4 / 3 ≈ 2.65.
        float startLift = ((2.4f * Mathf.Pow(velocity.magnitude, 0.4f)) / 3.0f);
        float velocityLift = -0.35f * Mathf.Log(angleOfAttack + angleOfCurve + 1, 10);
        massForce = Vector3.up * -9.81f * rigidbody.mass;
        lift = Vector3.up * Mathf.Max(0.1f, velocityLift + startLift);
        return lift + massForce;
    }

    private Vector3 CalculateDrag(float angleOfAttack, float angleOfCurve) {
        // Drag(backward) = (0.5f * factorDrag * VelocityLift * forwardVelocity.normalized)
        // Drag(down) = ln(aoa + aoc + 1) / 10
        Vector3 drag, forwardVelocity;
        forwardVelocity = rigidbody.velocity;
        forwardVelocity.y = 0;
        forwardVelocity = forwardVelocity.normalized;
        // This function works in degrees, unlike lift and curve, which use radians.
        angleOfAttack *= Mathf.Rad2Deg;
        angleOfCurve *= Mathf.Rad2Deg;
        float velocityForward = 0.25f * Mathf.Log(angleOfAttack + 3f, 10);
        float velocityDrag = 0.3f * Mathf.Log(angleOfAttack + angleOfCurve + 3f, 10);
        drag = forwardVelocity * (velocityForward * -0.7f);
        drag.y = -velocityDrag;
        return drag;
    }

    private Vector3 CalculateCurve(Vector3 direction, float angleOfCurve) {
        // Calculates forces due to curve from angle of curve. Directed horizontally.
        Vector3 cross = Vector3.Cross(direction, transform.up);
        // The disc is level relative to the travel direction, so there is no sideways force.
        if (cross.y == 0) {
            return Vector3.zero;
        }

        Vector3 norm;
        // The sign of the cross product picks which side the disc curves toward. The force size is
        // sin of the curve angle.
        if (cross.y > 0) {
            norm = Vector3.Cross(Vector3.up, direction);
        } else {
            norm = Vector3.Cross(direction, Vector3.up);
        }
        norm.y = 0;
        norm = norm.normalized;
        return norm * Mathf.Sin(angleOfCurve);
    }
}
