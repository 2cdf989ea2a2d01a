/*
 * Draws editor gizmo lines from the object's position: its local up, forward and right axes at
 * length 2 in full green, blue and red, and the world axes at length 1 in the same hues with that
 * channel lowered by 0.5.
 */
using UnityEngine;

public class DrawSampleVecs : MonoBehaviour {

    void OnDrawGizmos()
    {
        //up arrow
        Color greenColor = Color.green;
        DrawHelperAtCenter(transform.up, greenColor, 2f);
        greenColor.g -= .5f;
        DrawHelperAtCenter(Vector3.up, greenColor);

        //forward arrow
        Color blueColor = Color.blue;
        DrawHelperAtCenter(transform.forward, blueColor, 2f);
        blueColor.b -= .5f;
        DrawHelperAtCenter(Vector3.forward, blueColor);

        //right arrow
        Color redColor = Color.red;
        DrawHelperAtCenter(transform.right, redColor, 2f);
        redColor.r -= .5f;
        DrawHelperAtCenter(Vector3.right, redColor);
    }
    void DrawHelperAtCenter(Vector3 direction, Color color, float scale = 1f)
    {
        Gizmos.color = color;
        Vector3 targetPos = transform.position + (direction * scale);
        Gizmos.DrawLine(transform.position, targetPos);
    }
}
