// Stand-in for UnityEngine's Camera (Unity can't be had here): finding cameras and a plain top-down projection.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // The first enabled camera on an active object tagged "MainCamera", or null.
        public static Camera main => Array.Find(allCameras, camera => camera.tag == "MainCamera");

        // Every enabled camera on an active object, in the order the objects are found.
        public static Camera[] allCameras => Array.FindAll(FindObjectsOfType<Camera>(), camera => camera.enabled);

        // Plain top-down projection: world x gives screen x, world z gives screen y (one unit each, no
        // offset), and screen z is the height of the camera above the point.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x, position.z, transform.position.y - position.y);
        }
    }
}
