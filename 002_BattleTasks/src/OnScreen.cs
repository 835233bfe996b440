using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Class for printing debug using ongui
/// </summary>
public class OnScreen : MonoBehaviour {
  /// <summary>
  /// Shared by every OnScreen instance; stays null until one has run Start, and any values stored
  /// survive that instance.
  /// </summary>
  private static Dictionary<string, string> values;

  private void Start() {
    if (values == null) {
      values = new Dictionary<string, string>();
    }
  }

  private void OnGUI() {
    int i = 0;
    foreach (var value in values) {
      // Each pair takes a 15-pixel row from mid-screen down, key in the left 80 pixels and value
      // beside it.
      GUI.Label(new Rect(0, Screen.height / 2 + i * 15, 80, 30), value.Key);
      GUI.Label(new Rect(80, Screen.height / 2 + i * 15, 200, 30), value.Value);
      i++;
    }
  }

  /// <summary>
  /// Set key-value pair that will be drawn on screen
  /// </summary>
  /// <param name="key">Pair key</param>
  /// <param name="value">Pair value</param>
  public static void Print(string key, string value) {
    // Before any instance has started, Print drops the pair instead of queuing it.
    if (values == null) {
      return;
    }
    values[key] = value;
  }
}
