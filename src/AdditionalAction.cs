/*
 * Base component holding a started flag that StartAction sets and EndAction clears; subclasses
 * override both and can change whether releasing a tap ends the action.
 */
using UnityEngine;

public class AdditionalAction : MonoBehaviour
{
    public bool startAction { get; private set; }
    [SerializeField]
    private bool noEndActionOnTapRelease = true;
    public bool NoEndActionOnTapRelease
    {
        get { return noEndActionOnTapRelease; }
        protected set { noEndActionOnTapRelease = value; }
    }

    public virtual void StartAction()
    {
        startAction = true;
    }

    public virtual void EndAction()
    {
        startAction = false;
    }
}
