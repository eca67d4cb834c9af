// Part of the Unity engine stand-in: the UnityEngine.UI namespace the scripts import.
namespace UnityEngine.UI
{
    public class Text : Component { public string text; }
}
