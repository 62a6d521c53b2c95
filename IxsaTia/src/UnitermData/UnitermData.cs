/*
 * Declares two attributes, one marking methods as named commands and one marking fields or
 * properties as named variables. Each carries help text plus cheat and hidden flags. The file also
 * provides one use of each: a screenshot command and a fullscreen variable tied to
 * Screen.fullScreen.
 */
using System;
using UnityEngine;

namespace IxsaTia.UnitermData {
  [AttributeUsage(AttributeTargets.Method)]
  public class Command : Attribute {
    public readonly string Name;
    public readonly string Description;
    public readonly string Usage;
    public readonly bool Cheat;
    public readonly bool Hidden;

    /// <summary>
    /// The optional arguments default to empty text and false flags, so a name alone is enough.
    /// </summary>
    public Command(string name, string description = "", string usage = "", bool cheat = false, bool hidden = false)
    {
      Name = name;
      Description = description;
      Usage = usage;
      Cheat = cheat;
      Hidden = hidden;
    }
  }

  [AttributeUsage(
    AttributeTargets.Field
    | AttributeTargets.Property
  )]
  public class ConVar : Attribute {
    public readonly string Name;
    public readonly string Description;
    public readonly bool Cheat;
    public readonly bool Hidden;

    public ConVar(string name, string description = "", bool cheat = false, bool hidden = false)
    {
      Name = name;
      Description = description;
      Cheat = cheat;
      Hidden = hidden;
    }
  }

  public class EngineCommands {
    [Command("screenshot", "Takes a screenshot and saves it", "[filename]")]
    public static string Screenshot(string filename = "screenshot.png")
    {
      // Unity queues the capture and writes the file after the frame renders, so the returned
      // message comes before the file exists.
      ScreenCapture.CaptureScreenshot(filename);
      return "Screenshot saved to " + filename;
    }
  }

  public class GraphicsCommands {
    [ConVar("fullscreen", "Defines whether the game is running fullscreen or not")]
    public static bool Fullscreen
    {
      // The property holds no state of its own; both reading and setting go straight through
      // Screen.fullScreen.
      get { return Screen.fullScreen; }
      set { Screen.fullScreen = value; }
    }
  }
}
