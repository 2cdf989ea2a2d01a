/*
 * Clears the color and depth buffers to ClearColor on every frame in which no camera exists.
 */
using UnityEngine;

public class ClearScreen : MonoBehaviour {

    public Color ClearColor = Color.black;

    void Update()
    {

        if (Camera.allCamerasCount == 0)
        {
            GL.Clear(true, true, ClearColor);
        }
    }

}
