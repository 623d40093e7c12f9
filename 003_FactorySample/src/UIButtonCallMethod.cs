/*
 * Sends the assigned Message when the event chosen by Trigger arrives. Each handler checks that
 * the component is enabled, a message is set and Trigger matches its own event, so only one
 * handler can ever send.
 */
using UnityEngine;

public class UIButtonCallMethod : MonoBehaviour
{
    public enum SENDTYPE
    {
        ONCLICK,
        ONMOUSEOVER,
        ONMOUSEOUT,
        ONDOUBLECLICK,
        ONRELEASE,
        ONDRAG,
    }

    /// <summary>
    /// Selects the one event handler below that is allowed to send.
    /// </summary>
    public SENDTYPE Trigger = SENDTYPE.ONCLICK;
    public Message message;
    
    
    
    protected void OnClick()
    {
        // The enabled check keeps a disabled component from sending, since messages can still
        // reach it.
        if (enabled && message != null && Trigger == SENDTYPE.ONCLICK)
        {
            message.Send();
        }
    }
    protected void OnRelease()
    {
        if (enabled && message != null && Trigger == SENDTYPE.ONRELEASE)
        {
            message.Send();
        }
    }
    protected void OnMouseOver()
    {
        if (enabled && message != null && Trigger == SENDTYPE.ONMOUSEOVER)
        {
            message.Send();
        }
    }
    protected void OnMouseOut()
    {
        if (enabled && message != null && Trigger == SENDTYPE.ONMOUSEOUT)
        {
            message.Send();
        }
    }
    
    
    protected void OnDoubleClick()
    {
        if (enabled && message != null && Trigger == SENDTYPE.ONDOUBLECLICK)
        {
            message.Send();
        }
    }

    protected void OnDrag()
    {
        if (enabled && message != null && Trigger == SENDTYPE.ONDRAG)
        {
            message.Send();
        }
    }
}
