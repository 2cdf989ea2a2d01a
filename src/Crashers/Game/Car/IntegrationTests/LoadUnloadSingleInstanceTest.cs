/*
 * Checks that one asset loaded under two loader IDs gives one shared instance whose lifetime
 * follows both references and both loads. Initialize builds a chain of Tasks. Hideout3d is loaded
 * twice, then instantiated twice, and both calls must return the same object. After the first
 * release that object must stay active, and after the second it must be inactive. Unloading the
 * first loader must leave it in place at frame end, and unloading the second must remove it before
 * the test passes.
 */
using System.Collections;
using UnityEngine;

using Zenject;
using Foundation;

namespace Crashers.IntegrationTests
{

    public class LoadUnloadSingleInstance : IInitializable
    {

        IAssetProvider AssetProvider;
        const string LOADER_ID_1 = "AP_Test_1";
        const string LOADER_ID_2 = "AP_Test_2";
        GameObject SingleInstance1;
        GameObject SingleInstance2;

        public LoadUnloadSingleInstance(IAssetProvider assetProvider)
        {
            AssetProvider = assetProvider;
        }

        public void Initialize()
        {
            Task LoadAssetAsync = new Task(Co_LoadAsset());

            Task CheckNotUnloadedAsset = new Task(Co_CeckInstanceNotUnloaded());
            Task CheckUnloadedAsset = new Task(Co_CheckInstanceUnloaded());

            // Continuations are attached before any Task starts, in reverse order of running, so
            // each stage is wired before the stage ahead of it can finish.
            CheckUnloadedAsset.ContinueWith((task) => { IntegrationTest.Pass(); });
            CheckNotUnloadedAsset.ContinueWith((task) => { 
                AssetProvider.UnloadByLoaderId(LOADER_ID_2);
                CheckUnloadedAsset.Start();
            });

            LoadAssetAsync.ContinueWith((task) =>
            {
                CreateInstances();
                CheckSingleInstancesAreEqual();
                AssetProvider.Release(SingleInstance1, this.GetType());
                CheckInstanceStillActive();
                AssetProvider.Release(SingleInstance2, this.GetType());
                CheckInstanceIsInactive();
                AssetProvider.UnloadByLoaderId(LOADER_ID_1);
                CheckNotUnloadedAsset.Start();
            });

            LoadAssetAsync.Start();
        }

        IEnumerator Co_LoadAsset()
        {
            // Both loads name the same asset, so it gets two loader references; each load is
            // awaited before the next begins.
            yield return AssetProvider.LoadAssetAsync("Hideout3d", LOADER_ID_1, 0).WaitInCoroutine();

            yield return AssetProvider.LoadAssetAsync("Hideout3d", LOADER_ID_2, 0).WaitInCoroutine();
        }
        void CreateInstances()
        {
            SingleInstance1 = AssetProvider.Instantiate("Hideout3d", this.GetType());
            SingleInstance2 = AssetProvider.Instantiate("Hideout3d", this.GetType());
        }

        void CheckSingleInstancesAreEqual()
        {
            // Reference equality: a second Instantiate of a single-instance asset must hand back
            // the same GameObject.
            if (!object.ReferenceEquals(SingleInstance1, SingleInstance2))
            {
                IntegrationTest.Fail("<color=red>Single instances are not equal!</color>");
            }
        }

        void CheckInstanceStillActive()
        {
            // Both fields should hold the same object, so these checks in effect test that one
            // object's activeSelf.
            if (!(SingleInstance1.activeSelf) && !(SingleInstance2.activeSelf))
            {
                IntegrationTest.Fail("<color=red>Single instance should be still active!</color>");
            }
        }

        void CheckInstanceIsInactive()
        {
            if ((SingleInstance1.activeSelf) && (SingleInstance2.activeSelf))
            {
                IntegrationTest.Fail("<color=red>Single instance should be completely released and inactive now!</color>");
            }
        }

        IEnumerator Co_CeckInstanceNotUnloaded()
        {
            yield return new WaitForEndOfFrame();
            // Unity's overloaded == treats a destroyed object as null, so this detects destruction
            // at the frame end after the first unload.
            if(SingleInstance1 == null && SingleInstance2 == null )
            {
                IntegrationTest.Fail("<color=red>Single instance was unloaded although there are still active references!</color>");
            }
        }

        IEnumerator Co_CheckInstanceUnloaded()
        {
            yield return new WaitForEndOfFrame();
            if (SingleInstance1 != null && SingleInstance2 != null)
            {
                IntegrationTest.Fail("<color=red>Failed to unload single instance!</color>");
            }
        }
    }

    public class LoadUnloadSingleInstanceTestInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<IInitializable>().ToSingle<LoadUnloadSingleInstance>();
        }
    }
}
