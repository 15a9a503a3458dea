// Stand-in for TextMeshPro's TMP_Text, not the library: only the members that GUIManager calls.
using UnityEngine;

namespace TMPro;

public class TMP_Text : Behaviour {
    public string text;

    public void SetText(string format, float arg0) => text = format.Replace("{0}", arg0.ToString());
}
