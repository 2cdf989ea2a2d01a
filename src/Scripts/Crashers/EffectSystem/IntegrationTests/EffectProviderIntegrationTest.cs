using Foundation;
using System.Collections;
using Zenject;
using Happy.EffectSystem;
using Happy.EffectSystem.Internal;
using Happy.Utils;
using UnityEngine;
using System;

namespace Crashers
{
#if  (UNITY_EDITOR || TEST_AAA || TEST_AA || TEST_A || TEST || ENABLE_INTEGRATION_TEST)
    public class EffectProviderIntegrationTest : IInitializable
    {
        const string LOADER_ID = "IntegrationTest";

        private IEffectProvider EffectProvider;
        EffectReference TestReferenceAllowed;
        EffectReference TestReferenceDenied;

        public EffectProviderIntegrationTest(IEffectProvider effectProvider)
        {
            this.EffectProvider = effectProvider;
        }

        public void Initialize()
        {
            var task = new Task(Co_StartTest());
        
            task.ContinueWith((t)=>{
                IntegrationTest.Pass();
            });
            task.Start();
        }
	
        IEnumerator Co_StartTest () 
	    {
            Debug.Log ("<b>Effect Test Begin</b>");
            LoadAndSetupTestObjects ();
            IsEffectProviderInstalled ();
		
            IEnumerator effectCor = TestPrioritySystem (EffectId.CR_FX_Pfx_Flare_01);
		
            yield return TaskManager.StartRoutine (effectCor, String.Empty);

            effectCor = Test2EffectLifeCycles (EffectId.CR_FX_Pfx_Flare_01, EffectId.CR_FX_Pfx_Flare_01);
		
            yield return TaskManager.StartRoutine (effectCor, String.Empty);
		
            effectCor = Test2EffectLifeCycles (EffectId.CR_FX_Pfx_Flare_01, EffectId.CR_FX_Pfx_Fog_01);
		
            yield return TaskManager.StartRoutine (effectCor, String.Empty);
		
            effectCor = DiffrentLoadIdsDontInterfere (EffectId.CR_FX_Pfx_Flare_01, EffectId.CR_FX_Pfx_Flare_01);
		
            yield return TaskManager.StartRoutine (effectCor, String.Empty);
		

            effectCor = TestAutoRelease ();
		
            yield return TaskManager.StartRoutine (effectCor, String.Empty);

            effectCor = TestFailuresAndErrors ();
		
            yield return TaskManager.StartRoutine (effectCor, String.Empty);
		
            TestMetaData ();

            EffectProvider.UnloadEffects (LOADER_ID);
            
            Debug.Log ("<b>Effect Test End</b>");

            IntegrationTest.Pass();

            yield return null;
        }
	
	
        IEnumerator DiffrentLoadIdsDontInterfere (EffectId effectId_0, EffectId effectId_1)
        {
            Debug.Log (string.Format ("<b>DifferentLoadIds dont interfere: {0} and {1}</b>", effectId_0, effectId_1));

            var loadTask_0 = EffectProvider.LoadEffect (effectId_0, LOADER_ID);
            var loadTask_1 = EffectProvider.LoadEffect (effectId_1, "IntegrationTestTEST");

            yield return loadTask_0.WaitInCoroutine ();
            yield return loadTask_1.WaitInCoroutine ();

            Effect testEffect_0 = EffectProvider.GetEffect (effectId_0);

            Effect testEffect_1 = EffectProvider.GetEffect (effectId_1);

            //Release first effect
            testEffect_0.Release ();

            EffectProvider.UnloadEffects (LOADER_ID);
            yield return new WaitForEndOfFrame ();

            //Test if Loaded Effect CorrectlyReleased
            IntegrationTestUtils.Assert (!testEffect_0.isActiveAndEnabled, "Effect was not unloaded - although it should");
            //Test if the other Effect is stil used
            IntegrationTestUtils.Assert (testEffect_1.gameObject != null, "Effect was released even it shouldnt ");

            testEffect_1.Release ();
            EffectProvider.UnloadEffects ("IntegrationTestTEST");
        }

        void IsEffectProviderInstalled ()
        {
            Debug.Log ("<b>IsEffectProviderInstalled</b>");
            if (EffectProvider == null)
            {
                IntegrationTest.Fail ("Effect Provider is not loaded");
            }
        }

        IEnumerator Test2EffectLifeCycles (EffectId effectId_0, EffectId effectId_1)
        {
            Debug.Log (string.Format ("<b>Test2EffectLifeCycles: {0} and {1}</b>", effectId_0, effectId_1));

            var loadTask_0 = EffectProvider.LoadEffect (effectId_0, LOADER_ID);

            yield return loadTask_0.WaitInCoroutine ();

            var loadTask_1 = EffectProvider.LoadEffect (effectId_1, LOADER_ID);

            yield return loadTask_1.WaitInCoroutine ();

            var testEffect_0 = EffectProvider.GetEffect (effectId_0);
            var testEffect_1 = EffectProvider.GetEffect (effectId_1);

            IntegrationTestUtils.Assert (testEffect_0 != null, "Effect is undefined! For effect: " + effectId_0);
            IntegrationTestUtils.Assert (testEffect_1 != null, "Effect is undefined! For effect: " + effectId_1);

            testEffect_0.Play ();
            testEffect_1.Play ();

            IntegrationTestUtils.Assert (testEffect_0.IsPlaying && testEffect_0.IsActive, "Effect is not Playing! For effect: " + effectId_0);
            IntegrationTestUtils.Assert (testEffect_1.IsPlaying && testEffect_1.IsActive, "Effect is not Playing! For effect: " + effectId_1);
		
            //Check if the Effect is Instantiated bySelf
            IntegrationTestUtils.Assert (testEffect_0.gameObject != testEffect_1.gameObject, "Effect Instances are not created properly");

            yield return new WaitForSeconds (1.5f);

            //Check Initialisation of Childparticles
            var childParticleList_0 = testEffect_0.GetComponentsInChildren <EffectParticles> ();
            var childParticleList_1 = testEffect_1.GetComponentsInChildren <EffectParticles> ();


            IntegrationTestUtils.Assert (childParticleList_0.Length > 0, "No Particle Effects were loaded! For effect: " + effectId_0);
            IntegrationTestUtils.Assert (childParticleList_1.Length > 0, "No Particle Effects were loaded! For effect: " + effectId_1);

			
            foreach (EffectParticles childParticles in childParticleList_0)
            {
                IntegrationTestUtils.Assert (childParticles.TargetParticleSystem != null
                && childParticles.TargetParticleSystem.particleCount > 0, "A Particle Effect isn't initialised! For effect: " + effectId_0);
            }
			
            foreach (EffectParticles childParticles in childParticleList_1)
            {
                IntegrationTestUtils.Assert (childParticles.TargetParticleSystem != null
                && childParticles.TargetParticleSystem.particleCount > 0, "A Particle Effect isn't initialised! For effect: " + effectId_1);
            }
		
            testEffect_0.Stop ();
            testEffect_1.Stop ();
		

            IntegrationTestUtils.Assert (!testEffect_0.IsPlaying, "Effect did not stop! For effect: " + effectId_0);
            IntegrationTestUtils.Assert (!testEffect_1.IsPlaying, "Effect did not stop! For effect: " + effectId_1);

            testEffect_0.Release ();
            testEffect_1.Release ();

            IntegrationTestUtils.Assert (testEffect_0.IsReleased && !testEffect_0.IsActive, "Effect did not release! For effect: " + effectId_0);
            IntegrationTestUtils.Assert (testEffect_1.IsReleased && !testEffect_1.IsActive, "Effect did not release! For effect: " + effectId_1);

            EffectProvider.UnloadEffects (LOADER_ID);
		
        }

        IEnumerator TestPrioritySystem (EffectId effectId)
        {
            Debug.Log ("<b>TestPrioritySystem</b>");
            TestReferenceAllowed.enabled = true;
            TestReferenceDenied.enabled = true;

            yield return new WaitForSeconds (0.5f);
            IntegrationTestUtils.Assert (TestReferenceAllowed.Effect != null, "Effect is not Loaded! For reference: " + TestReferenceAllowed);
            IntegrationTestUtils.Assert (TestReferenceAllowed.Effect.IsPlaying, "Effect is not Playing! For reference: " + TestReferenceAllowed);

            IntegrationTestUtils.Assert (TestReferenceDenied.Effect == null, "Effect should not have been loaded! For reference: " + TestReferenceDenied);

            TestReferenceAllowed.enabled = false;
            TestReferenceDenied.enabled = false;
            yield return null;
        }
	
        void LoadAndSetupTestObjects ()
        {
            var allPfxReferences = UnityEngine.Object.FindObjectsOfType <EffectReference> ();
            if (allPfxReferences.Length == 0)
            {
                IntegrationTestUtils.Fail ("No test Reference in Integration scene!");
            }

            TestReferenceAllowed = null;
            TestReferenceDenied = null;

            foreach (var pfxRef in allPfxReferences)
            {
                if (pfxRef.gameObject.name == "ref_allowed")
                {
                    TestReferenceAllowed = pfxRef;
                    continue;
                }
                if (pfxRef.gameObject.name == "ref_denied")
                {
                    TestReferenceDenied = pfxRef;
                    continue;
                }
            }

            if (TestReferenceAllowed == null)
            {
                IntegrationTestUtils.Fail ("No test Reference in Integration scene with Name: ref_allowed!");
            }
            if (TestReferenceDenied == null)
            {
                IntegrationTestUtils.Fail ("No test Reference in Integration scene with Name: ref_denied!");
            }
        }

        IEnumerator TestAutoRelease ()
        {
            Debug.Log ("<b>TestAutoRelease</b>");
            
            var effectId = EffectId.PFXSpeedlines_Boost;

            var loadTask = EffectProvider.LoadEffect (effectId, LOADER_ID);

            yield return loadTask.WaitInCoroutine ();

            Effect testEffect = EffectProvider.GetEffect (effectId);
	
            testEffect.WillAutoRelease = true;
            testEffect.Play ();
		
            IntegrationTestUtils.Assert (!testEffect.IsReleased && testEffect.IsActive, "Auto Release Effect did not get loaded! For effect: " + effectId);
            IntegrationTestUtils.Assert (testEffect.IsPlaying, "Auto Release Effect did not get started! For effect: " + effectId);
		
            yield return new WaitForSeconds (4.2f);
		
            IntegrationTestUtils.Assert (!testEffect.IsPlaying, "Auto Release Effect did not get stopped! For effect: " + effectId);
            IntegrationTestUtils.Assert (testEffect.IsReleased && !testEffect.IsActive, "Auto Release Effect did not get released! For effect: " + effectId);
        }

        IEnumerator TestFailuresAndErrors ()
        {		
            Debug.Log ("<b>TestFailuresAndErrors</b>");
		
            Debug.Log ("Load None Effect");
            IntegrationTestUtils.AssertException <ArgumentOutOfRangeException>(
		            () => EffectProvider.LoadEffect (EffectId.None, LOADER_ID), 
			"None should've been an invalid value to load!");

            Debug.Log ("Get None Effect");
            IntegrationTestUtils.AssertException <System.Exception>(
                    () => EffectProvider.GetEffect (EffectId.None), 
			"None should've been an invalid value to get!");
		
            EffectId effectId = EffectId.AirfogLeft_02;
		
            EffectProvider.UnloadEffects (LOADER_ID);
		

            IntegrationTestUtils.AssertException <System.Exception>(
		            () => EffectProvider.GetEffect (effectId), 
			"Shouldn't be able to get unloaded Effect!");

            Debug.Log ("Loading again: " + effectId);

            Task loadTask = EffectProvider.LoadEffect (effectId, LOADER_ID);

            yield return loadTask.WaitInCoroutine ();

            var testEffect = EffectProvider.GetEffect (effectId);

            IntegrationTestUtils.Assert (testEffect is EffectScheduled, "Effect should inherit from EffectScheduled since it's an EffectParticles: " + testEffect);

            (testEffect as EffectScheduled).TotalLifeSeconds = 2.0f;

            IntegrationTestUtils.Assert (testEffect is EffectParticles, "Effect should be an EffectParticles: " + testEffect);

            IntegrationTestUtils.Assert ((testEffect as EffectParticles).TargetParticleSystem != null, "Particle Effect not correctly initialised for: " + testEffect);

            testEffect.Play ();

            yield return new WaitForSeconds (1.0f);

            IntegrationTestUtils.Assert ((testEffect as EffectParticles).TargetParticleSystem.particleCount > 0, "Particle Effect does not emit Particles for: " + testEffect);

            testEffect.Stop ();


            testEffect.Release ();

            IntegrationTestUtils.AssertException <Exception>(
                    () => testEffect.Play (), 
			"Play should't not worked on a released Effect! For effect: " + effectId);

        }
	
        void TestMetaData ()
        {
            Debug.Log ("<b>TestMetaData</b>");

            var metaData = new EffectMetaData ("Assets/Resources/HappyEffects/_HappyMeta.json");

            EffectId[] depedencies = metaData.ListDependencies (EffectId.CR_FX_Pfx_Fog_01);

            IntegrationTestUtils.Assert (depedencies.Length == 2, string.Format ("Mismatch Dependency Count in: {0}", EffectId.CR_FX_Pfx_Fog_01));

            IntegrationTestUtils.Assert (Array.IndexOf (depedencies, EffectId.CR_FX_Pfx_Fog_01) > -1, string.Format ("Missing Dependency in: {0} for: {1}", EffectId.CR_FX_Pfx_Fog_01, EffectId.CR_FX_Pfx_Fog_01));

            IntegrationTestUtils.Assert (Array.IndexOf (depedencies, EffectId.AirfogLeft_01) > -1, string.Format ("Missing Dependency in: {0} for: {1}", EffectId.CR_FX_Pfx_Fog_01, EffectId.AirfogLeft_01));
        }
    }

    public class EffectProviderTestInstaller : MonoInstaller
    {
        public EffectProviderTestInstaller()
        {
        }

        public override void InstallBindings()
        {
            Container.Bind<IInitializable>().ToSingle<EffectProviderIntegrationTest>();
        }
    }
#endif
}
