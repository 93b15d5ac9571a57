// A small working replacement for the Easy Save 2 plug-in (ES2, UniqueObjectManager,
// UniqueSaveManager), written from the game's calls. A path is "file.es?tag=t&encrypt=true&password=p";
// a file in the working folder holds one tag=value a line, as invariant text, and with encrypt=true
// each value is sealed with AES (GCM) under the SHA-256 of the password.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class ES2
{
	public static void Save<T> (T value, string path)
	{
		Parse (path, out string file, out string tag, out string password);
		Dictionary<string, string> values = Pairs.Read (file);
		string text = Convert.ToString (value, CultureInfo.InvariantCulture);
		values[tag] = password == null ? text : Seal (text, password);
		Pairs.Write (file, values);
	}

	// A missing file or tag gives default(T); a value sealed under another password throws.
	public static T Load<T> (string path)
	{
		Parse (path, out string file, out string tag, out string password);
		if (!Pairs.Read (file).TryGetValue (tag, out string text)) return default (T);
		return (T)Convert.ChangeType (password == null ? text : Open (text, password), typeof (T), CultureInfo.InvariantCulture);
	}

	public static void Delete (string path) => File.Delete (path.Split ('?')[0]);

	static void Parse (string path, out string file, out string tag, out string password)
	{
		string[] parts = path.Split ('?', 2);
		file = parts[0];
		Dictionary<string, string> query = parts.Length < 2 ? new Dictionary<string, string> ()
			: parts[1].Split ('&').Select (pair => pair.Split ('=', 2)).ToDictionary (pair => pair[0], pair => pair[1]);
		tag = query.GetValueOrDefault ("tag", "");
		password = query.GetValueOrDefault ("encrypt") == "true" ? query.GetValueOrDefault ("password", "") : null;
	}

	// Nonce (12 bytes), tag (16 bytes), then the cipher text, as base64.
	static string Seal (string text, string password)
	{
		byte[] plain = Encoding.UTF8.GetBytes (text), data = new byte[28 + plain.Length];
		RandomNumberGenerator.Fill (data.AsSpan (0, 12));
		using AesGcm aes = new AesGcm (Key (password), 16);
		aes.Encrypt (data.AsSpan (0, 12), plain, data.AsSpan (28), data.AsSpan (12, 16));
		return Convert.ToBase64String (data);
	}

	static string Open (string text, string password)
	{
		byte[] data = Convert.FromBase64String (text), plain = new byte[data.Length - 28];
		using AesGcm aes = new AesGcm (Key (password), 16);
		aes.Decrypt (data.AsSpan (0, 12), data.AsSpan (28), data.AsSpan (12, 16), plain);
		return Encoding.UTF8.GetString (plain);
	}

	static byte[] Key (string password) => SHA256.HashData (Encoding.UTF8.GetBytes (password));
}

public static class UniqueObjectManager
{
	public static List<GameObject> CreatedObjects = new List<GameObject> ();
}

public class UniqueSaveManager : MonoBehaviour
{
	// Writes how many objects are kept and each one's name into uniquesave.es.
	public void Save ()
	{
		ES2.Delete ("uniquesave.es");
		ES2.Save (UniqueObjectManager.CreatedObjects.Count, "uniquesave.es?tag=count");
		for (int i = 0; i < UniqueObjectManager.CreatedObjects.Count; i++)
			ES2.Save (UniqueObjectManager.CreatedObjects[i].name, "uniquesave.es?tag=" + i);
	}
}
