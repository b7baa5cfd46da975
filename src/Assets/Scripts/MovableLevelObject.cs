/*
 * Lets the player drag an object along one local axis, or turn a RotateObject about one axis, from
 * screen input, and snaps turned objects to set angles once released. Input code calls StartMove,
 * then MoveObject for each new pointer position, then StopMove. IsMoving and IsSettling track that
 * sequence, and the GameManager is told when interaction starts and when the object has settled.
 * The first non-zero AllowMove component, checked in x, y, z order, picks the axis; rotation needs
 * it to be positive.
 */
using UnityEngine;

public class MovableLevelObject : MonoBehaviour
{
    public bool IsMoving;
    public bool IsSettling;

    public enum MovableType
    {
        Dragable,
        Rotatable
    }
    public MovableType MoveType;

    /// <summary>
    /// For dragging, this is also the offset from the start position that sets the travel limit,
    /// and its sign gives the limited direction.
    /// </summary>
    public Vector3 AllowMove;
    /// <summary>
    /// Scales the input delta into local units: a 50-unit pointer move shifts the object by 4 with
    /// the default 0.08.
    /// </summary>
    public float MoveMapping = 0.08f;
    public Transform RotateObject;
    public float StartAngle;
    public float StartRotation;
    public float SettlingSpeed = 20.0f;
    public float SnapToAngles = 90.0f;
    public Vector3 StartEuler;       

    private Vector3 OriginalPos;
    private Vector3 MaxPos;
    private Vector3 LastPosition;
    
    public bool Moving()
    {
        if (IsMoving || IsSettling)
            return true;

        return false;
    }
    
    public void StartMove(Vector3 position)
    {
        LastPosition = position;
        IsMoving = true;
        IsSettling = false;

        GameManager.instance.SetCurrentInteractingObject(this.transform.gameObject);
        
        if (MoveType == MovableType.Rotatable)
        {
            Vector3 rotVec = position;
            Vector3 screenPos = Camera.main.WorldToScreenPoint(RotateObject.position);
            rotVec.x = position.x - screenPos.x;
            rotVec.y = position.y - screenPos.y;
            
            // Angle of the pointer around the object's screen position, with x negated; later
            // moves are measured against it.
            StartAngle = Mathf.Atan2((rotVec.y), (-rotVec.x)) * Mathf.Rad2Deg;

            if (AllowMove.x > 0.0f)
            {
                StartRotation = RotateObject.localRotation.eulerAngles.x;
            }
            else if (AllowMove.y > 0.0f)
            {
                StartRotation = RotateObject.localRotation.eulerAngles.y;
            }
            else if (AllowMove.z > 0.0f)
            {
                StartRotation = RotateObject.localRotation.eulerAngles.z;
            }

            // Rotation at grab time; RotateWithPosition adds the angle turned since StartAngle to
            // this.
            StartEuler = RotateObject.localRotation.eulerAngles;

            RotateWithPosition(position);
        }
    }

    public void MoveObject(Vector3 position)
    {
        if (MoveType == MovableType.Dragable)
        {
            if (IsMoving)
            {
                Vector3 move = position - LastPosition;

                bool doMove = false;

                if (AllowMove.x != 0)
                {
                    move = new Vector3(move.x * MoveMapping, 0, 0);
                    doMove = CheckPos(transform.localPosition.x, AllowMove.x, move.x, MaxPos.x);
                }
                else if (AllowMove.y != 0)
                {
                    move = new Vector3(0, move.y * MoveMapping, 0);
                    doMove = CheckPos(transform.localPosition.y, AllowMove.y, move.y, MaxPos.y);
                }
                else if (AllowMove.z != 0)
                {
                    // The z axis is driven by the horizontal input delta.
                    move = new Vector3(0, 0, move.x * MoveMapping);
                    doMove = CheckPos(transform.localPosition.z, AllowMove.z, move.z, MaxPos.z);
                }

                if (doMove)
                {
                    transform.localPosition += move;
                }
                // Updated even when the step is refused, so a blocked drag does not build up a
                // backlog.
                LastPosition = position;
            }
        }
        else
        {
            if (MoveType == MovableType.Rotatable)
            {
                RotateWithPosition(position);
            }
        }
    }

    public void StopMove()
    {
        IsMoving = false;
        IsSettling = true;
        if (RotateObject)
            StartEuler = RotateObject.localRotation.eulerAngles;
    }

    /// <summary>
    /// Refuses a step only when it heads in the allowed direction and the position is already past
    /// max. The check uses the position before the step, so the last step may carry the object
    /// beyond max. Steps back toward the start are never refused.
    /// </summary>
    bool CheckPos(float pos, float allow, float delta, float max)
    {
        if (allow > 0.0f)
        {
            if (delta > 0.0f && pos > max)
                return false;
        }
        else if (delta < 0.0f && pos < max)
            return false;
        return true;
    }
    
    void Start()
    {
        OriginalPos = transform.localPosition;
        // Set once at Start, so the limits follow the position the object starts in.
        MaxPos = OriginalPos + AllowMove;
    }
    
    void Update()
    {
        if (MoveType == MovableType.Rotatable)
        {
            if (IsSettling)
            {
                Vector3 rot = RotateObject.localRotation.eulerAngles;

                float value = 0.0f;

                if (AllowMove.x > 0.0f)
                {
                    value = rot.x;
                }
                else if (AllowMove.y > 0.0f)
                {
                    value = rot.y;
                }
                else if (AllowMove.z > 0.0f)
                {
                    value = rot.z;
                }

                // Rounds to the nearest multiple of SnapToAngles: for 130 and 90, floor((130 + 45)
                // / 90) = 1 gives 90.
                float endValue = Mathf.Floor((value + SnapToAngles * 0.5f) / SnapToAngles) * SnapToAngles;

                float change = endValue - value;
                // Far from the target it eases in by a frame-rate-scaled share, for example -40 *
                // 20 * 0.016 = -12.8 degrees; within one degree the whole remainder is applied at
                // once, so the next frame settles.
                if (Mathf.Abs(change) > 1.0f)
                    change *= SettlingSpeed * Time.deltaTime;

                if (Mathf.Abs(change) < 0.01f)
                {
                    Settle();
                }
                else if (AllowMove.x > 0.0f)
                    rot += new Vector3(change, 0.0f, 0.0f);
                else if (AllowMove.y > 0.0f)
                    rot += new Vector3(0.0f, change, 0.0f);
                else if (AllowMove.z > 0.0f)
                    rot += new Vector3(0.0f, 0.0f, change);

                RotateObject.localRotation = Quaternion.Euler(rot);
            }
        }
        else if (IsSettling)
        {
            // Dragged objects settle on the first frame after StopMove.
            Settle();
        }
    }
    
    void Settle()
    {
        IsSettling = false;
        GameManager.instance.InteractingObjectStoppedMoving(this.transform.gameObject);
    }
    
    float RotateWithPosition(Vector3 position)
    {
        Vector3 screenPos = Camera.main.WorldToScreenPoint(RotateObject.position);

        position.x -= screenPos.x;
        position.y -= screenPos.y;
        
        float newAngle = Mathf.Atan2((position.y), (-position.x)) * Mathf.Rad2Deg;

        newAngle -= StartAngle;

        Vector3 rot = StartEuler;

        if (AllowMove.x > 0.0f)
        {

            // Reverses the turn when that other Euler component reads above 100 degrees, for
            // example 180.
            if (StartEuler.y > 100.0f)
                newAngle *= -1.0f;

            rot += new Vector3(newAngle, 0.0f, 0.0f);
        }
        else if (AllowMove.y > 0.0f)
        {
            if (StartEuler.z > 100.0f)
                newAngle *= -1.0f;

            rot += new Vector3(0.0f, newAngle, 0.0f);
        }
        else if (AllowMove.z > 0.0f)
        {
            if (StartEuler.x > 100.0f)
                newAngle *= -1.0f;

            rot += new Vector3(0.0f, 0.0f, newAngle);
        }

        RotateObject.localRotation = Quaternion.Euler(rot);

        return newAngle;
    }
}
