/*
 * Adds toll payment to the raycast gate. A player vehicle at the gate is stopped and starts
 * GameManager's toll payment, and the gate opens when payment ends; other vehicles use the timed
 * opening. The barrier animator plays forward on opening and backward on closing.
 */
using UnityEngine;

public class TollGate : StopGate
{
    public Animator plang;

    public bool playerExit;

    #region Helper
    void PlayerProcess()
    {
        isProcess = true;
        // Subscribed for each payment and removed in CheckingGate once the player has left.
        GameManager.OnTollPaymentEnd += OpenGate;
        Debug.Log("Add open gate");
        GameManager.StartTollPayment();
    }
    #endregion

    #region Command/Request
    protected override void ClosingGate(RaycastHit hit)
    {
        // Compares the hit object's layer index with the layer named Player.
        if (hit.transform.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            playerExit = true;
        }
        else
        {
            base.ClosingGate(hit);
        }
    }

    protected override void CheckingGate()
    {
        base.CheckingGate();
        if (playerExit)
        {
            // Runs on the first open frame in which the tilted ray sees nothing after the player
            // was seen. Setting hasPassed lets FixedUpdate close the gate in that same frame.
            GameManager.OnTollPaymentEnd -= OpenGate;
            playerExit = false;
            hasPassed = true;
        }
    }

    protected override void ProcessGate(RaycastHit hit)
    {
        if (hit.transform.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            PlayerProcess();
            // Keeps the vehicle stopped and uncontrollable until OpenGate gives control back.
            BusElementAssistant.Vehicle.brakeInput = 1;
            BusElementAssistant.Vehicle.cutGas = true;
            BusElementAssistant.Vehicle.canControl = false;
        }
        else
        {
            base.ProcessGate(hit);
        }
    }

    protected override void CloseGate()
    {
        base.CloseGate();
        // A multiplier of -1 with normalized start time 1 plays the Gate state backward from its
        // end.
        plang.SetFloat("multiplier", -1);
        plang.Play("Gate", 0, 1);
    }

    protected override void OpenGate()
    {
        base.OpenGate();

        BusElementAssistant.Vehicle.canControl = true;
        plang.SetFloat("multiplier", 1);
        plang.Play("Gate", 0, 0.1f);
    }
    #endregion
}
