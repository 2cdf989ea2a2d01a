/*
 * Drives a wheeled car from the arrow keys on each physics step. Up and Down set motor torque on
 * every wheel in _wheels, and Left and Right set the steer angle of _forwardWheels.
 */
using UnityEngine;

public class ControllableCar : MonoBehaviour {

    public WheelCollider [] _wheels;
    public WheelCollider[] _forwardWheels;
    public float _motorTorque = 1f;

    // Update is called once per frame
    void FixedUpdate ()
    {
	    foreach(WheelCollider wheel in _wheels)
        {
            if (Input.GetKey(KeyCode.UpArrow))
            {
                // Down is checked only when Up is not held, so Up wins if both are pressed.
                wheel.motorTorque = -_motorTorque;
            }
            else
            if (Input.GetKey(KeyCode.DownArrow))
            {
                wheel.motorTorque = _motorTorque;
            }
            else
            {
                wheel.motorTorque = 0;
            }
            
        }
        // Steering jumps straight to ±45 degrees with no easing and returns to 0 when neither key
        // is held; Left wins over Right.
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            foreach (WheelCollider wheel in _forwardWheels)
            {
                wheel.steerAngle = -45;
            }
        }else
            if (Input.GetKey(KeyCode.RightArrow))
        {
            foreach (WheelCollider wheel in _forwardWheels)
            {
                wheel.steerAngle = 45;
            }
        }
        else
        {
            foreach (WheelCollider wheel in _forwardWheels)
            {
                wheel.steerAngle = 0;
            }
        }

    }
}
