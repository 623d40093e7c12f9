/*
 * Builds a digit string from on-screen key handlers, shows it in a label and stores it in
 * ConfigManager when validated. Every digit handler goes through AppendKey, which caps the string
 * at maxLength, and OnKeyC removes the last digit. Writes go through the valueStr setter so the
 * label stays in step.
 */
using UnityEngine;

public class UIPanelKeypad : MonoBehaviour
{
    public bool flushOnEnable;
    public UILabel uiLabelValue;
    public int maxLength = 10;

    protected string _valueStr = string.Empty;
    /// <summary>
    /// Assigning here also updates the label when one is set; writing _valueStr directly would
    /// leave the label stale.
    /// </summary>
    public string valueStr
    {
        get
        {
            return _valueStr;
        }

        set
        {
            _valueStr = value;
            if (uiLabelValue != null)
            {
                 uiLabelValue.text = _valueStr;
            }
        }
    }

    public void OnEnable()
    {
        if (flushOnEnable)
        {
            valueStr = string.Empty;
        }
    }

    public void OnKey0()
    {
        AppendKey('0');
    }
    public void OnKey1()
    {
        AppendKey('1');
    }
    public void OnKey2()
    {
        AppendKey('2');
    }
    public void OnKey3()
    {
        AppendKey('3');
    }
    public void OnKey4()
    {
        AppendKey('4');
    }
    public void OnKey5()
    {
        AppendKey('5');
    }
    public void OnKey6()
    {
        AppendKey('6');
    }
    public void OnKey7()
    {
        AppendKey('7');
    }
    public void OnKey8()
    {
        AppendKey('8');
    }
    public void OnKey9()
    {
        AppendKey('9');
    }

    public void OnKeyC()
    {
        // removing last character

        if (valueStr.Length > 0)
        {
            valueStr = valueStr.Remove(valueStr.Length - 1);
        }
    }

    public void OnKeyValidate()
    {
        Debug.Log(string.Format("UIPanelKeyPad.OnKeyValidate() {0}", valueStr));
        // Stores whatever is typed, including an empty string if no key was pressed.
        ConfigManager.Instance[RALVETOConstants.AppliKeypadValue] = valueStr;
    }

    protected void AppendKey(char k)
    {
        // Trims a string already longer than the cap: with maxLength 10 and 12 digits it keeps the
        // first 10, and the next check then drops the new key.
        if (valueStr.Length > maxLength)
        {
            valueStr = valueStr.Substring(0, maxLength);
        }

        if (valueStr.Length == maxLength)
        {
            return;
        }

        valueStr += k;
    }
}
