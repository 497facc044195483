/*
 * Turns the first touch, or the mouse in the editor, into three static events: begin, move and
 * end. Touch input is read only while registered is true, but the mouse path runs every frame.
 * Move events carry a normalized direction, not a distance.
 */
using UnityEngine;
using UnityEngine.UI;

public class GestureManager : MonoBehaviour
{
    public delegate void OnGestureEventHandler(Vector2 delta);
    public static event OnGestureEventHandler OnBegin, OnMoving, OnEnd;

    public Text debugLabel;
    public bool registered;

    public KeyCode move = KeyCode.M;
    private Vector3 lastPos, deltaPos;

    void Update()
    {
        EditorMove();

        // Only Began, Moved and Ended phases are handled; Stationary and Canceled touches raise
        // nothing.
        if (registered)
        {
            if (Input.touchCount > 0)
            {
                Touch t = Input.GetTouch(0);

                switch (t.phase)
                {
                    case TouchPhase.Began:
                        Begin(t.position);
                        break;
                    case TouchPhase.Moved:
                        Moving(t.deltaPosition.normalized);
                        break;
                    case TouchPhase.Ended:
                        End(t.position);
                        break;
                }
            }
        }
    }

    void OnDisable()
    {
        // Clearing the static events drops every subscriber, so listeners must subscribe again
        // after this object is re-enabled.
        OnBegin = null;
        OnMoving = null;
        OnEnd = null;
    }

    void EditorMove()
    {
        if (Input.GetMouseButtonDown(0))
        {
            lastPos = Input.mousePosition;
            Begin(Input.mousePosition);
        }

        // Mouse dragging only reports movement while the move key is held with the left button.
        if (Input.GetKey(move) && Input.GetMouseButton(0))
        {
            deltaPos = Input.mousePosition - lastPos;
            lastPos = Input.mousePosition;
            // Normalizing keeps only the direction: a drag of (3,4) is sent as (0.6,0.8).
            Moving(deltaPos.normalized);
        }

        if (Input.GetMouseButtonUp(0))
        {
            End(Input.mousePosition);
        }
    }

    void Begin(Vector2 pos)
    {
        if (OnBegin != null)
            OnBegin(pos);
    }

    void Moving(Vector2 delta)
    {
        if (OnMoving != null)
            OnMoving(delta);
    }

    void End(Vector2 pos)
    {
        if (OnEnd != null)
            OnEnd(pos);
    }

    void AddMessage(string s)
    {
        if (debugLabel)
            debugLabel.text += "\n" + s;
    }

    public void SetRegister(bool b)
    {
        registered = b;
    }
}
