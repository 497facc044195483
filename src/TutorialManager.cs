/*
 * Runs one-time tutorial steps started from outside, each guarded by its own flag. The traffic
 * lamp, Halte and Mundur steps move the brake button under tutGO (Mundur also moves the gear
 * scroll's parent), replace its click listeners with the matching finish method, and invoke a
 * start event. Each finish method sets the flag, clears the listeners, moves the controls back to
 * tutGO's parent and invokes the finish event. The Bensin and SPBU steps only set their flag and
 * invoke their event.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{

    public UnityEvent OnTrafficLamp, OnTrafficLampFinish, OnHalte, OnHalteFinish, OnBensin, OnSPBU, OnDeadEnd, OnDeadEndFinish;
    public bool trafficTut, halteTut, bensinTut, spbuTut, mundurTut;
    public Button brakeBtn;
    public Scrollbar gearScroll;
    public Transform tutGO;

    public void TrafficLampTutorial()
    {
        // The flag is set only on finish, so a second call before the brake is pressed repeats the
        // setup.
        if (trafficTut) return;
        brakeBtn.transform.SetParent(tutGO);
        // Drops every listener added from code, so pressing the brake only finishes this step.
        brakeBtn.onClick.RemoveAllListeners();
        brakeBtn.onClick.AddListener(() => { FinishTrafficLampTutorial(); });
        OnTrafficLamp.Invoke();
    }

    void FinishTrafficLampTutorial()
    {
        trafficTut = true;
        // The brake keeps no code listeners after the tutorial ends.
        brakeBtn.onClick.RemoveAllListeners();
        brakeBtn.transform.SetParent(tutGO.parent);
        OnTrafficLampFinish.Invoke();
    }

    public void HalteTutorial()
    {
        if (halteTut) return;
        brakeBtn.transform.SetParent(tutGO);
        brakeBtn.onClick.RemoveAllListeners();
        brakeBtn.onClick.AddListener(() => { FinishHalteTutorial(); });
        OnHalte.Invoke();
        Debug.Log("Halte Tutorial");
    }

    void FinishHalteTutorial()
    {
        halteTut = true;
        brakeBtn.onClick.RemoveAllListeners();
        brakeBtn.transform.SetParent(tutGO.parent);
        OnHalteFinish.Invoke();
    }

    public void BensinTutorial()
    {
        if (bensinTut) return;
        bensinTut = true;
        OnBensin.Invoke();
    }

    public void SPBUTutorial()
    {
        if (spbuTut) return;
        spbuTut = true;
        OnSPBU.Invoke();
    }

    public void MundurTutorial()
    {
        if (mundurTut) return;
        gearScroll.transform.parent.SetParent(tutGO);
        brakeBtn.transform.SetParent(tutGO);
        brakeBtn.onClick.RemoveAllListeners();
        brakeBtn.onClick.AddListener(() => { FinishMundurTutorial(); });
        OnDeadEnd.Invoke();
    }

    public void FinishMundurTutorial()
    {
        mundurTut = true;
        brakeBtn.onClick.RemoveAllListeners();
        brakeBtn.transform.SetParent(tutGO.parent);
        gearScroll.transform.parent.SetParent(tutGO.parent);
        OnDeadEndFinish.Invoke();
    }

}
