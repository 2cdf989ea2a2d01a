/*
 * Frame-by-frame check of coroutine timing, run with either Unity's StartCoroutine or
 * TaskManager.StartRoutine. Update starts the routine on frame 0 and then checks, on each later
 * frame, which stop points the coroutines have reached. FramesAfterTestStart counts frames and is
 * raised after the checks. The expected timeline: StopPoint1 at once; StopPoint2 after frame 1's
 * Update but before its LateUpdate; StopPoint3 after frame 2's Update; StopPoint4 after frame 3's
 * Update; StopPoint5 by frame 5, or frame 6 fails.
 */
using System.Collections;
using UnityEngine;
using Foundation;

public class CoRoutinesTests : MonoBehaviour {
    
    public bool UseHappyCoRoutines = false;

    bool StopPoint1 = false;
    bool StopPoint2 = false;
    bool StopPoint3 = false;
    bool StopPoint4 = false;
    bool StopPoint5 = false;
    int FramesAfterTestStart = 0;

    void Update() {
        switch (FramesAfterTestStart) {
            case 0: NormalRoutineTest();
                if (!StopPoint1) {
                    IntegrationTest.Fail("Co Routine dont start in the same frame");
                } break;

            case 1: if (StopPoint2) {
                    IntegrationTest.Fail("CoRoutine is not running after Update");
                } break;

            case 2: if (!StopPoint2) {
                    IntegrationTest.Fail("yield null is not finished after one frame");
                }
                if (StopPoint3) {
                    IntegrationTest.Fail("Nested CoRoutine is not started in same frame");
                }
                break;

            case 3: if (StopPoint4) {
                    IntegrationTest.Fail("yield return null in nested CoRoutine is not waiting");
                } break;
            case 4: if (!StopPoint4) {
                    IntegrationTest.Fail("nested CoRoutine yield return null is not finsihed after one frame");
                } break;
            case 5: if (StopPoint5) {
                    IntegrationTest.Pass();
                } break;
            // Reached only when StopPoint5 was still false on frame 5; later frames match no case.
            case 6: IntegrationTest.Fail(); break;
        }
        FramesAfterTestStart++;
    }

    void LateUpdate() {
        switch (FramesAfterTestStart) {
            // The counter is raised at the end of Update, so case 2 here runs in frame 1, between
            // that frame's Update and LateUpdate.
            case 2:
                if (!StopPoint2) {
                    IntegrationTest.Fail("CoRoutine is not running before LateUpdate");
                } break;
        }
    }

    void NormalRoutineTest() {
        if (UseHappyCoRoutines)
            TaskManager.StartRoutine(CoRoutine1());
        else
            StartCoroutine(CoRoutine1());
    }

    IEnumerator CoRoutine1() {
        StopPoint1 = true;
        yield return null;
        StopPoint2 = true;
        yield return null;
        if (UseHappyCoRoutines) yield return TaskManager.StartRoutine(CoRoutine2());
        else yield return StartCoroutine(CoRoutine2()); 
        StopPoint5 = true;
    }

    IEnumerator CoRoutine2() {
        StopPoint3 = true;
        yield return null;
        StopPoint4 = true;
        yield return null;

    }
}
