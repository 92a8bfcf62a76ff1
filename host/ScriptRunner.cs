/*
 * Turns host script text into engine calls. Run feeds each line to Execute, which cuts off a '#'
 * comment, splits the rest on whitespace and dispatches on the first word: input and frame
 * stepping go to EngineLoop, and text output goes to StatePrinter. Numbers parse with the
 * invariant culture, so decimals always use '.'. A missing argument or an unparsable word throws
 * out of Execute and ends Run.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Runs the host's script commands, one a line ('#' starts a comment):
/// frames N | touch F X Y | move F X Y | release F | drag X0 Y0 X1 Y1 N | key NAME | pause | resume | look | state
/// </summary>
public class ScriptRunner
{
	private readonly TextWriter _output;

	public ScriptRunner(TextWriter output)
	{
		_output = output;
	}

	public void Run(TextReader script)
	{
		string line;
		while ((line = script.ReadLine()) != null)
		{
			Execute(line);
		}
	}

	public void Execute(string line)
	{
		int comment = line.IndexOf('#');
		if (comment >= 0)
		{
			line = line.Substring(0, comment);
		}
		// Null separators split on any whitespace, and RemoveEmptyEntries drops runs of blanks. A
		// blank or comment-only line therefore gives zero words and is skipped.
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return;
		}
		switch (words[0])
		{
		case "frames":
			Frames(Int(words[1]));
			break;
		case "touch":
		case "move":
			// touch and move make the same SetTouch call with a finger id and a screen point, so
			// move behaves exactly like touch.
			EngineLoop.SetTouch(Int(words[1]), new Vector2(Float(words[2]), Float(words[3])));
			break;
		case "release":
			EngineLoop.ReleaseTouch(Int(words[1]));
			break;
		case "drag":
			Drag(new Vector2(Float(words[1]), Float(words[2])), new Vector2(Float(words[3]), Float(words[4])), Int(words[5]));
			break;
		case "key":
			// Key names match KeyCode members without regard to case, e.g. "space" gives
			// KeyCode.Space; an unknown name makes Enum.Parse throw.
			EngineLoop.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
			break;
		case "pause":
		case "resume":
			EngineLoop.Pause(words[0] == "pause");
			break;
		case "look":
			StatePrinter.Look(_output);
			break;
		case "state":
			StatePrinter.State(_output);
			break;
		default:
			_output.WriteLine("unknown command: " + words[0]);
			break;
		}
	}

	private static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			EngineLoop.Frame();
		}
	}

	private static void Drag(Vector2 from, Vector2 to, int frames)
	{
		// A drag runs frames+1 positioned frames, then one release frame. With N=2 from (0,0) to
		// (10,0), finger 0 sits at x 0, 5 and 10, then lifts. With N=0 it goes straight to the end
		// point, which also avoids dividing by zero.
		for (int i = 0; i <= frames; i++)
		{
			EngineLoop.SetTouch(0, Vector2.Lerp(from, to, frames == 0 ? 1f : (float)i / frames));
			EngineLoop.Frame();
		}
		EngineLoop.ReleaseTouch(0);
		EngineLoop.Frame();
	}

	private static int Int(string word)
	{
		return int.Parse(word, CultureInfo.InvariantCulture);
	}

	private static float Float(string word)
	{
		return float.Parse(word, CultureInfo.InvariantCulture);
	}
}
