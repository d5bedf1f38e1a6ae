using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;
using UnityEngine;

/// <summary>
/// The automated test player. GameManager enables it when the command line has "+test <script>".
/// It plays the script one line per step, each once the state machine is idle, writes each step
/// and its result to the "+test_output" file (stdout when none), and quits after the last step
/// (exit code 0) or the first failed one (exit code 1).
///
/// Steps (paths are data binding paths from the root context, a collection item by its index):
///   wait StateName [frames]   run frames until GameStateMachine.StateName is StateName
///   set path value            set the property at path
///   call path [args...]       call a method on the object at the path's prefix; each argument is
///                             converted to its parameter's type (a Vector2i is written x,y; a
///                             context or other object is itself a path)
///   print path                write the value at path
///   frames n                  run n frames
/// Blank lines and lines starting with # are skipped.
/// </summary>
public class Bot : MonoBehaviour
{
	public const int DefaultWaitFrames = 600;

	/// <summary>
	/// True while a script plays.
	/// </summary>
	public static bool IsPlaying;

	private string testPath;
	private string testOutput;
	private TextWriter output;
	private bool started;

	public void SetTestPath(string path)
	{
		this.testPath = path;
	}

	public void SetTestOutput(string path)
	{
		this.testOutput = path;
	}

	void Update()
	{
		// Runs only once enabled, so the script starts after GameManager has set it up.
		if (!this.started)
		{
			this.started = true;
			StartCoroutine(Play());
		}
	}

	private IEnumerator Play()
	{
		IsPlaying = true;
		this.output = Console.Out;
		string[] lines;
		try
		{
			if (this.testOutput != null)
			{
				this.output = new StreamWriter(this.testOutput, false) { AutoFlush = true };
			}
			lines = File.ReadAllLines(this.testPath);
		}
		catch (Exception e)
		{
			Finish("FAIL " + this.testPath + ": " + e.Message, 1);
			yield break;
		}

		foreach (string rawLine in lines)
		{
			string line = rawLine.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}

			int idleFrames = 0;
			while (GameStateMachine.Instance.Fsm.IsTransitioning && idleFrames < DefaultWaitFrames)
			{
				idleFrames++;
				yield return null;
			}

			string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			string error = null;
			string text = line;
			string waitState = null;
			int frames = 0;
			if (GameStateMachine.Instance.Fsm.IsTransitioning)
			{
				error = "state machine still transitioning after " + DefaultWaitFrames + " frames";
			}
			else
			{
				try
				{
					switch (parts[0])
					{
						case "wait":
							waitState = Arg(parts, 1);
							frames = parts.Length > 2 ? int.Parse(parts[2], CultureInfo.InvariantCulture) : DefaultWaitFrames;
							break;
						case "frames":
							frames = int.Parse(Arg(parts, 1), CultureInfo.InvariantCulture);
							break;
						case "set":
							Set(Arg(parts, 1), RestOfLine(line, 2));
							break;
						case "call":
							Call(Arg(parts, 1), parts);
							break;
						case "print":
							text = "print " + Arg(parts, 1) + " = " + Format(GetRoot().GetValue(parts[1]));
							break;
						default:
							throw new Exception("unknown step");
					}
				}
				catch (Exception e)
				{
					error = Reason(e);
				}
			}

			if (error == null && waitState != null)
			{
				int n = 0;
				while (GameStateMachine.Instance.StateName != waitState && n < frames)
				{
					n++;
					yield return null;
				}
				if (GameStateMachine.Instance.StateName != waitState)
				{
					error = "state is " + GameStateMachine.Instance.StateName + " after " + frames + " frames";
				}
			}
			else if (error == null)
			{
				for (int i = 0; i < frames; i++)
				{
					yield return null;
				}
			}

			if (error != null)
			{
				Finish("FAIL " + line + ": " + error, 1);
				yield break;
			}
			this.output.WriteLine("ok   " + text);
		}

		Finish(null, 0);
	}

	private void Finish(string message, int exitCode)
	{
		if (message != null)
		{
			this.output.WriteLine(message);
		}
		this.output.Flush();
		if (this.output != Console.Out)
		{
			this.output.Dispose();
		}
		IsPlaying = false;
		Application.Quit(exitCode);
	}

	private static string Arg(string[] parts, int index)
	{
		if (index >= parts.Length)
		{
			throw new Exception("missing argument");
		}
		return parts[index];
	}

	/// <summary>
	/// The line after its first count words, e.g. a value with spaces.
	/// </summary>
	private static string RestOfLine(string line, int count)
	{
		string rest = line;
		for (int i = 0; i < count; i++)
		{
			rest = rest.TrimStart();
			int space = rest.IndexOfAny(new char[] { ' ', '\t' });
			if (space < 0)
			{
				throw new Exception("missing argument");
			}
			rest = rest.Substring(space);
		}
		return rest.Trim();
	}

	private static string Reason(Exception e)
	{
		while (e is TargetInvocationException && e.InnerException != null)
		{
			e = e.InnerException;
		}
		return e.GetType() == typeof(Exception) ? e.Message : e.GetType().Name + ": " + e.Message;
	}

	private static string Format(object value)
	{
		return value == null ? "null" : value.ToString();
	}

	private static Context GetRoot()
	{
		GameObject go = GameObject.Find("RootContext");
		ContextHolder holder = go != null ? go.GetComponent<ContextHolder>() : null;
		Context root = holder != null ? holder.Context as Context : null;
		if (root == null)
		{
			throw new Exception("no RootContext");
		}
		return root;
	}

	/// <summary>
	/// The object a path's prefix names: the root context for a path of one name.
	/// </summary>
	private static object GetOwner(string path, out string name)
	{
		int dot = path.LastIndexOf('.');
		name = path.Substring(dot + 1);
		if (dot < 0)
		{
			return GetRoot();
		}
		string ownerPath = path.Substring(0, dot);
		object owner = GetRoot().GetValue(ownerPath);
		if (owner == null)
		{
			throw new Exception(ownerPath + " is null");
		}
		return owner;
	}

	private void Set(string path, string rawValue)
	{
		string name;
		Type ownerType = GetOwner(path, out name).GetType();
		Type type;
		PropertyInfo property = ownerType.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
		if (property != null)
		{
			type = property.PropertyType;
		}
		else
		{
			FieldInfo field = ownerType.GetField(name, BindingFlags.Public | BindingFlags.Instance);
			if (field == null)
			{
				throw new Exception("no property " + name + " on " + ownerType.Name);
			}
			type = field.FieldType;
		}
		GetRoot().SetValue(path, ConvertArg(rawValue, type));
	}

	private void Call(string path, string[] parts)
	{
		string name;
		object owner = GetOwner(path, out name);
		int argCount = parts.Length - 2;
		Exception lastError = null;
		foreach (MethodInfo method in owner.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
		{
			if (method.Name != name)
			{
				continue;
			}
			ParameterInfo[] parameters = method.GetParameters();
			int required = 0;
			while (required < parameters.Length && !parameters[required].HasDefaultValue)
			{
				required++;
			}
			if (argCount < required || argCount > parameters.Length)
			{
				continue;
			}

			object[] args = new object[parameters.Length];
			try
			{
				for (int i = 0; i < parameters.Length; i++)
				{
					args[i] = i < argCount ? ConvertArg(parts[i + 2], parameters[i].ParameterType) : parameters[i].DefaultValue;
				}
			}
			catch (Exception e)
			{
				lastError = e;
				continue;
			}

			object result = method.Invoke(method.IsStatic ? null : owner, args);
			IEnumerator routine = result as IEnumerator;
			if (routine != null)
			{
				StartCoroutine(routine);
			}
			return;
		}
		if (lastError != null)
		{
			throw lastError;
		}
		throw new Exception("no method " + name + " taking " + argCount + " arguments on " + owner.GetType().Name);
	}

	/// <summary>
	/// A word of the script as a value of the given type; an object that is not a plain value is
	/// named by its path.
	/// </summary>
	private static object ConvertArg(string raw, Type type)
	{
		if (type == typeof(string))
		{
			return raw;
		}
		if (raw == "null" && !type.IsValueType)
		{
			return null;
		}
		if (type.IsEnum)
		{
			return Enum.Parse(type, raw, true);
		}
		if (type == typeof(bool))
		{
			return bool.Parse(raw);
		}
		if (type == typeof(Vector2i))
		{
			string[] xy = raw.Split(',');
			if (xy.Length != 2)
			{
				throw new Exception("a Vector2i is written x,y: " + raw);
			}
			return new Vector2i(int.Parse(xy[0], CultureInfo.InvariantCulture), int.Parse(xy[1], CultureInfo.InvariantCulture));
		}
		if (type.IsPrimitive || type == typeof(decimal))
		{
			return Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
		}

		object value = GetRoot().GetValue(raw);
		if (value != null && !type.IsInstanceOfType(value))
		{
			throw new Exception(raw + " is a " + value.GetType().Name + ", not a " + type.Name);
		}
		return value;
	}
}
