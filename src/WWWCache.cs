/*
 * Encodes text as UTF-8 bytes and then Base64, so "hi" becomes "aGk=".
 */
using System;
using System.Text;

public static class WWWCache
{
    public static string strToBase64(string text)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
    }
}
