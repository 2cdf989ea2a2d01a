/*
 * Registers two new cameras, one under FollowCamera and one under CarPornPlayer, and makes the
 * CarPornPlayer camera active. It then asks the camera manager to lerp that camera toward camera
 * one's position, along a curve from 0 at time 0 to 1 at time 1.
 */
using Zenject;
using UnityEngine;

namespace Crashers.IntegrationTests
{
    public class CameraLerpTest : IInitializable
    {
        private ICameraManager CameraManager;
        private GameObject CameraOneObj;
        private GameObject CameraTwoObj;
        private Camera CameraOne;
        private Camera CameraTwo;

        // CONSTRUCTOR
        public CameraLerpTest(ICameraManager camManager)
        {
            this.CameraManager = camManager;
        }
            
        public void Initialize()
        {
            CameraOneObj = new GameObject();
            CameraOne = CameraOneObj.AddComponent<Camera>();
            CameraOneObj.transform.position = Vector3.zero;
            CameraTwoObj = new GameObject();
            CameraTwo = CameraTwoObj.AddComponent<Camera>();
            // Camera one ends at (40, 40, 20), which replaces the zero position set above; camera
            // two keeps the default origin position of a new GameObject.
            CameraOneObj.transform.position = new Vector3(40, 40, 20);
            this.CameraManager.RegisterCamera(CameraOne, CameraRole.FollowCamera);
            this.CameraManager.RegisterCamera(CameraTwo, CameraRole.CarPornPlayer);
            // The active camera is CameraTwo, so it is the one moved toward CameraOne.
            this.CameraManager.SetActiveCameraRole(CameraRole.CarPornPlayer);
            StartIntegrationTest();
        }

        public void StartIntegrationTest()
        {
            AnimationCurve curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            this.CameraManager.LerpActiveCameraToCameraPosition(CameraOne, curve, () => { });
        }
    }

    public class CameraLerpTestInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<IInitializable>().ToSingle<CameraLerpTest>();
        }
    }

}
