/*
 * Adapts a Unity WWWForm to IFormWrapper by forwarding each AddField call to the wrapped form.
 */
using UnityEngine;

public class WWWFormWrapper : IFormWrapper
{

    private WWWForm _form;

    public WWWFormWrapper(WWWForm form)
    {
        _form = form;
    }
    public void AddField(string fieldName, string value)
    {
        _form.AddField(fieldName, value);
    }

    
}
