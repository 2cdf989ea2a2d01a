/*
 * Switches a rev-meter gap marker between blue, green and red. Each colour has three objects: a
 * main pip, a flare pip and an off pip. Each Set method turns on the three objects of its colour
 * and turns off the other six. So exactly one colour's set is active after any call, whatever the
 * earlier state was.
 */
using UnityEngine;

public class RevMeterGapHandler : MonoBehaviour {

    public GameObject PipBlue;
    public GameObject PipGreen;
    public GameObject PipRed;

    public GameObject FlarePipBlue;
    public GameObject FlarePipGreen;
    public GameObject FlarePipRed;

    public GameObject OffPipBlue;
    public GameObject OffPipGreen;
    public GameObject OffPipRed;

    public void SetGreen()
    {
        PipBlue.SetActive(false);
        PipRed.SetActive(false);
        PipGreen.SetActive(true);

        FlarePipBlue.SetActive(false);
        FlarePipRed.SetActive(false);
        FlarePipGreen.SetActive(true);

        OffPipBlue.SetActive(false);
        OffPipRed.SetActive(false);
        OffPipGreen.SetActive(true);

    }

    public void SetRed()
    {
        PipBlue.SetActive(false);
        PipRed.SetActive(true);
        PipGreen.SetActive(false);

        FlarePipBlue.SetActive(false);
        FlarePipRed.SetActive(true);
        FlarePipGreen.SetActive(false);

        OffPipBlue.SetActive(false);
        OffPipRed.SetActive(true);
        OffPipGreen.SetActive(false);

    }

    public void SetBlue()
    {
        PipBlue.SetActive(true);
        PipRed.SetActive(false);
        PipGreen.SetActive(false);

        FlarePipBlue.SetActive(true);
        FlarePipRed.SetActive(false);
        FlarePipGreen.SetActive(false);

        OffPipBlue.SetActive(true);
        OffPipRed.SetActive(false);
        OffPipGreen.SetActive(false);

    }

}
