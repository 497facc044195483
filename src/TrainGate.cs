/*
 * Runs a level crossing. SetTrain picks a side, closes the gates with a warning sound and, after a
 * 40-second wait, moves the train across. The gates reopen as the train nears the far marker, and
 * the train is hidden at its end point. A finished rewarded video calls SkipTrain, which removes
 * the train at once and reopens the gates. isProcess marks the train as moving, and posAnim is
 * indexed by the gate array's length.
 */
using UnityEngine;
using System.Collections;

public class TrainGate : MonoBehaviour
{
    public Animator[] posAnim;
    public GameObject[] gate;
    public GameObject train;
    public Transform rightSide, leftSide;

    public Transform rightPos, leftPos;

    Vector3 targetPosition;
    Vector3 targetPos;

    public float speed;

    public bool isProcess;

    public AdOffer adOffer;

    public AudioSource warningSignal;


    #region Monobehaviour
    // Update is called once per frame
    void Update()
    {
        if (isProcess)
        {
            // Moves at most speed × deltaTime units per frame, so speed is in units per second.
            train.transform.position = Vector3.MoveTowards(train.transform.position, targetPosition, Time.deltaTime * speed);

            // targetPos is the marker on the far side, which the train reaches before
            // targetPosition.
            if (Vector3.Distance(train.transform.position, targetPos) < 10)
            {
                StartCoroutine("OpenGate");
            }

            // The train is hidden within 5 units of its end point, which also ends the skip
            // subscription.
            if (Vector3.Distance(train.transform.position, targetPosition) < 5)
            {
                train.SetActive(false);
                isProcess = false;
                UnityAdsManager.videoFinish -= SkipTrain;
            }
        }
    }
    #endregion

    #region Helper
    public void SetTrain()
    {
        // Integer Random.Range excludes 10, so values 6 to 9 start the train on the left side:
        // four chances in ten.
        int val = Random.Range(0, 10);

        if (val > 5)
        {
            train.transform.position = leftSide.position;
            targetPosition = rightSide.position;
            targetPos = rightPos.position;
        }
        else
        {
            train.transform.position = rightSide.position;
            targetPosition = leftSide.position;
            targetPos = leftPos.position;
        }

        // Subscribed once per crossing and removed in SkipTrain or once the train has passed;
        // until then a video finished elsewhere also skips this train.
        UnityAdsManager.videoFinish -= SkipTrain;
        UnityAdsManager.videoFinish += SkipTrain;

        train.SetActive(true);
        train.transform.LookAt(targetPosition);
        StartCoroutine("CloseGate");
    }

    IEnumerator CloseGate()
    {
        warningSignal.Play();

        for (int i = 0; i < gate.Length; i++)
        {
            // A multiplier of 1 from normalized time 0.1 plays the Gate state forward.
            posAnim[i].SetFloat("multiplier", 1);
            posAnim[i].Play("Gate", 0, 0.1f);
            posAnim[i].SetBool("boolBlink", true);
        }

        yield return new WaitForSeconds(2f);

        for (int i = 0; i < gate.Length; i++)
        {
            Vector3 pos = gate[i].transform.localPosition;
            // Local y 0 places the gate objects low; OpenGate later moves them to y 10.
            pos.y = 0;
            gate[i].transform.localPosition = pos;
        }

        // The train starts only after this wait, which SkipTrain can cut short by stopping the
        // coroutine.
        yield return new WaitForSeconds(40f);

        isProcess = true;
    }

    IEnumerator OpenGate()
    {
        warningSignal.Stop();
        for (int i = 0; i < gate.Length; i++)
        {
            posAnim[i].SetFloat("multiplier", -1);
            posAnim[i].Play("Gate", 0, 1);
            posAnim[i].SetBool("boolBlink", false);
        }

        yield return new WaitForSeconds(1f);

        for (int i = 0; i < gate.Length; i++)
        {
            Vector3 pos = gate[i].transform.localPosition;
            pos.y = 10;
            gate[i].transform.localPosition = pos;
        }
    }

    void SkipTrain()
    {
        // Stopping CloseGate before it sets isProcess keeps the train from starting at all.
        StopCoroutine("CloseGate");
        train.SetActive(false);
        // Also closes the traffic offer and blocks further offers until its zone is entered again.
        adOffer.HideVideoAd();
        adOffer.canOffer = false;
        isProcess = false;
        StartCoroutine("OpenGate");
        UnityAdsManager.videoFinish -= SkipTrain;
    }

    #endregion
}
