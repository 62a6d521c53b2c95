/*
 * On Start, sends Text to the Uniterm on the same GameObject at the chosen log type, after
 * replacing {version} with the game's current version string and {unityVersion} with Unity's
 * version.
 */
using UnityEngine;

namespace IxsaTia.UnitermHelpers {
  [RequireComponent(typeof(Uniterm))]
  public class UnitermGreeting : MonoBehaviour {
    public LogType Type = LogType.Log;
    [Multiline]
    public string Text;

    private void Start() {
      GetComponent<Uniterm>().LogMessage(Type, GetText());
    }

    private string GetText() {
      string text = Text;
      text = text.Replace("{version}", GameVersionTable.Instance.CurrentVersion.GetAsString());
      text = text.Replace("{unityVersion}", Application.unityVersion);
      return text;
    }
  }
}
