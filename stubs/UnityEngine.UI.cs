// Stand-in for Unity's UI components, not the engine: plain, with the members used.
namespace UnityEngine.UI;

public class Text : Behaviour {
    public string text;
}

public class Image : Behaviour { }

public class Button : Behaviour {
    public bool interactable = true;
}
