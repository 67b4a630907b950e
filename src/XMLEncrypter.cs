/// <summary>
/// Decrypt turns Base64 text back into the UTF-8 string it encodes.
/// </summary>
public static class XMLEncrypter
{
	public static string Decrypt(string cipher)
	{
		return System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(cipher));
	}
}
