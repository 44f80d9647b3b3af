// Stands in for what the Android side shows of the scripts' calls to it: each call prints one line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public static class AndroidLog
{
	static readonly Dictionary<(object, string), string> lastAnswers = new Dictionary<(object, string), string>();

	// Prints `android: Method(arg1, arg2, ...)`.
	public static void Print(string method, params object[] args)
	{
		string list = args == null ? "null" : string.Join(", ", args.Select(Format));
		Console.Out.WriteLine("android: " + method + "(" + list + ")");
	}

	// For the calls the scripts repeat every frame (texture, pose and status polls): printed only when the answer
	// this source gives differs from the one it gave the last time, so that running frames doesn't flood the output.
	public static void PrintOnChange(object source, string method, object answer, params object[] args)
	{
		string text = Format(answer);
		if (lastAnswers.TryGetValue((source, method), out string last) && last == text) return;
		lastAnswers[(source, method)] = text;
		Print(method, args);
	}

	static string Format(object value)
	{
		switch (value)
		{
			case null: return "null";
			case string s: return s;
			case bool b: return b ? "true" : "false";
			case byte[] bytes: return "<" + bytes.Length + " bytes>";
			case IntPtr p: return p.ToInt64().ToString(CultureInfo.InvariantCulture);
			case IFormattable number: return number.ToString("G", CultureInfo.InvariantCulture);
			case IEnumerable items: return "[" + string.Join(", ", items.Cast<object>().Select(Format)) + "]";
			default: return value.ToString();
		}
	}
}
