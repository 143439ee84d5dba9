/*
 * Converts byte arrays to uppercase hexadecimal text and back, two characters per byte. Decoding
 * uses a lookup table of digit characters that the constructor fills. Encoding uses the "X2"
 * format instead, so output is always uppercase while input may mix cases.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class ByteSerializator
{

    /// <summary>
    /// Maps each accepted hex digit, upper or lower case, to its value from 0 to 15; a character
    /// not in the table makes decoding throw.
    /// </summary>
    private Dictionary<char, byte> s_HexMapping;
    public ByteSerializator()
    {
        s_HexMapping = new Dictionary<char, byte>();
        s_HexMapping.Add('0', 0);
        s_HexMapping.Add('1', 1);
        s_HexMapping.Add('2', 2);
        s_HexMapping.Add('3', 3);
        s_HexMapping.Add('4', 4);
        s_HexMapping.Add('5', 5);
        s_HexMapping.Add('6', 6);
        s_HexMapping.Add('7', 7);
        s_HexMapping.Add('8', 8);
        s_HexMapping.Add('9', 9);
        s_HexMapping.Add('A', 10);
        s_HexMapping.Add('B', 11);
        s_HexMapping.Add('C', 12);
        s_HexMapping.Add('D', 13);
        s_HexMapping.Add('E', 14);
        s_HexMapping.Add('F', 15);
        s_HexMapping.Add('a', 10);
        s_HexMapping.Add('b', 11);
        s_HexMapping.Add('c', 12);
        s_HexMapping.Add('d', 13);
        s_HexMapping.Add('e', 14);
        s_HexMapping.Add('f', 15);
    }

    public string Serialization(byte[] inbytes)
    {
        StringBuilder outputString = new StringBuilder();
        outputString.Length = 0;
        // Each byte becomes exactly two digits, so {0x0A, 0xFF} gives "0AFF"; an empty array gives
        // an empty string.
        for (int i = 0; i < inbytes.Length; ++i)
        {
            outputString.Append(inbytes[i].ToString("X2"));
        }
        return outputString.ToString();
    }

    public byte[] Deserialization(string instring)
    {
        char[] chararray = instring.ToCharArray();
        // An odd length cannot split into digit pairs, so it is rejected before any byte is
        // written.
        if (chararray.Length % 2 != 0)
        {
            throw new System.InvalidCastException();
        }
        byte[] rarray = new byte[chararray.Length / 2];
        byte b = 0;
        for (int i = 0; i < chararray.Length; i += 2)
        {
            b = 0;
            // The high digit is shifted left four bits and the low digit ORed in: "3C" gives 3 <<
            // 4 | 12 = 60.
            if (s_HexMapping.ContainsKey(chararray[i]) && s_HexMapping.ContainsKey(chararray[i + 1]))
            {
                b = s_HexMapping[chararray[i]];
                b <<= 4;
                b |= s_HexMapping[chararray[i + 1]];
                rarray[i / 2] = b;
            }
            else
            {
                throw new System.InvalidCastException();
            }
        }
        return rarray;
    }
}
