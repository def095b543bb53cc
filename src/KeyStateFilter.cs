/*
 * Tracks keyboard state for the whole application: once registered as a message filter, it records
 * each Windows key-down (256) and key-up (257) message's key code in a shared static map. Static
 * readers then query that map per key.
 */
using System.Collections.Generic;
using System.Windows.Forms;

public sealed class KeyStateFilter : IMessageFilter {
  private static Dictionary<Keys, bool> keyStates = new Dictionary<Keys, bool>();
  private static bool anyKeyDown = false;

  public static Dictionary<Keys, bool> GetKeyStates() {
    return keyStates;
  }

  public static void SetKeyStates(Dictionary<Keys, bool> states) {
    keyStates = states;
  }

  public static bool IsAnyKeyDown() {
    return anyKeyDown;
  }

  public static bool IsKeyDown(Keys key) {
    bool isDown = false;
    if (GetKeyStates().TryGetValue(key, out isDown)) {
      return isDown;
    }

    return false;
  }

  public bool PreFilterMessage(ref Message message) {
    if (message.Msg == 256) {
      GetKeyStates()[(Keys)(int)message.WParam] = true;
      anyKeyDown = true;
    }

    if (message.Msg == 257) {
      GetKeyStates()[(Keys)(int)message.WParam] = false;
      // The flag follows only the latest message, so releasing any key clears it even while
      // another key is still held.
      anyKeyDown = false;
    }

    // Returning false lets every message continue to its normal destination.
    return false;
  }
}
