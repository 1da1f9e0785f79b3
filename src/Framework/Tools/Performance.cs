/*
 * Decides whether this machine holds a valid license file for the named application. On first use
 * it reads 17-character disk serials and network adapter MAC addresses through WMI into a static
 * list, which every later call reuses. Each ID is hashed with MD5, folded to 8 bytes, given a
 * CRC-16 and written as a 16-symbol base-32 machine code, which names an INI file whose CODE and
 * KEY entries are then read. The KEY must equal a key derived the same way from the machine code
 * and application name. A first pass looks beside the executing assembly, and only if no ID
 * matches does a second pass retry with a bare file name.
 */
namespace LORREVEX.Framework.Tools
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Management;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Text;
    using System.Windows.Forms;

    /// <summary>
    /// Has no instance state; the only shared state is the static hardware ID list, which lives for
    /// the whole process.
    /// </summary>
    public class Performance
    {
        /// <summary>
        /// Holds 32 symbols, so every 5-bit value from 0 to 31 indexes it; the digit 7 and the
        /// letters I, O and Q are not in it.
        /// </summary>
        private const string KeyAlphabet = "012345689ABCDEFGHJKLMNPRSTUVWXYZ";
        /// <summary>
        /// Stays null until the first Check call fills it, after which every call reuses it
        /// whatever applicationName is passed, so hardware that appears later is not seen.
        /// </summary>
        private static List<string> hardwareIds = null;
        /// <summary>
        /// Win32 INI reader: it copies the value of key in section of fileName into returnedString,
        /// up to size characters, and copies defaultValue when the file, section or key is not
        /// found.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString", CharSet = CharSet.Unicode)]
        private static extern uint GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder returnedString, uint size, string fileName);
        /// <summary>
        /// Returns true at the first hardware ID whose license file matches, and false when none
        /// does, which includes the case where no hardware IDs were found at all; WMI exceptions
        /// are not caught here and reach the caller.
        /// </summary>
        public static bool Check(string applicationName)
        {
            bool flag = false;
            // The list is built only once; a list left empty by a machine with no qualifying IDs
            // is still non-null and is not rebuilt.
            if (hardwareIds == null)
            {
                hardwareIds = new List<string>();
                List<string> diskSerials = new List<string>();
                ManagementClass diskClass = new ManagementClass("Win32_DiskDrive");
                foreach (ManagementBaseObject baseObject in diskClass.GetInstances())
                {
                    ManagementObject managementObject = (ManagementObject)baseObject;
                    if (managementObject != null)
                    {
                        object serialValue = managementObject["SerialNumber"];
                        if (serialValue != null)
                        {
                            string serial = serialValue.ToString();
                            // Only values exactly 17 (0x11) characters long are kept, the length
                            // of a colon-separated MAC such as 00:1A:2B:3C:4D:5E; any other length
                            // is silently skipped.
                            if ((serial != string.Empty) && (serial.Length == 0x11))
                            {
                                // Colons become dashes, so 00:1A:2B:3C:4D:5E is stored as
                                // 00-1A-2B-3C-4D-5E, and that string is what gets hashed.
                                diskSerials.Add(serial.Replace(":", "-"));
                            }
                        }
                    }
                }
                // Disk serials go in first, so they are tried before any MAC address.
                hardwareIds.AddRange(diskSerials);
                List<string> macAddresses = new List<string>();
                ManagementClass adapterClass = new ManagementClass("Win32_NetworkAdapter");
                foreach (ManagementBaseObject baseObject in adapterClass.GetInstances())
                {
                    ManagementObject managementObject = (ManagementObject)baseObject;
                    if (managementObject != null)
                    {
                        // Adapters without a MAC address report null here and are skipped.
                        object macValue = managementObject["MacAddress"];
                        if (macValue != null)
                        {
                            string mac = macValue.ToString();
                            if ((mac != string.Empty) && (mac.Length == 0x11))
                            {
                                macAddresses.Add(mac.Replace(":", "-"));
                            }
                        }
                    }
                }
                hardwareIds.AddRange(macAddresses);
            }
            // Each ID is tried in list order, and the loop stops at the first one whose license
            // file checks out.
            foreach (string hardwareId in hardwareIds)
            {
                // MD5 of the ID string's bytes gives 16 bytes, which the next two lines reduce to
                // 8.
                byte[] idHash = new MD5CryptoServiceProvider().ComputeHash(Encoding.Default.GetBytes(hardwareId));
                List<byte> idBytes = new List<byte>();
                // Folds the hash: bytes 0-3 are XORed with bytes 8-11, then bytes 4-7 with bytes
                // 12-15. BitConverter uses the same byte order in both directions, so this equals
                // a byte-wise XOR.
                idBytes.AddRange(BitConverter.GetBytes((int)(BitConverter.ToInt32(idHash, 0) ^ BitConverter.ToInt32(idHash, 8))));
                idBytes.AddRange(BitConverter.GetBytes((int)(BitConverter.ToInt32(idHash, 4) ^ BitConverter.ToInt32(idHash, 12))));
                byte[] foldedId = idBytes.ToArray();
                // Builds a CRC-16 lookup table for polynomial 0x1021, most significant bit first;
                // entry i is the CRC of byte i from a zero register. For i = 1 the set bit reaches
                // 0x8000 on the eighth step, so crcTable[1] is 0x1021.
                ushort[] crcTable = new ushort[0x100];
                // The register starts at 0xFFFF, so leading zero bytes still change the result.
                ushort crc = 0xffff;
                for (int i = 0; i < crcTable.Length; i++)
                {
                    ushort tableValue = 0;
                    ushort shifted = (ushort)(i << 8);
                    for (int j = 0; j < 8; j++)
                    {
                        if (((tableValue ^ shifted) & 0x8000) != 0)
                        {
                            tableValue = (ushort)((tableValue << 1) ^ 0x1021);
                        }
                        else
                        {
                            tableValue = (ushort)(tableValue << 1);
                        }
                        shifted = (ushort)(shifted << 1);
                    }
                    crcTable[i] = tableValue;
                }
                for (int k = 0; k < foldedId.Length; k++)
                {
                    // Table step: the register's high byte XOR the next data byte selects an
                    // entry, and the ushort cast drops the bits shifted past 16.
                    crc = (ushort)((crc << 8) ^ crcTable[(crc >> 8) ^ (0xff & foldedId[k])]);
                }
                // Appending the CRC makes 10 bytes, or 80 bits, which fit exactly into sixteen
                // 5-bit symbols.
                idBytes.AddRange(BitConverter.GetBytes(crc));
                byte[] idWithCrc = idBytes.ToArray();
                List<char> codeChars = new List<char>();
                // bitOffset tracks where the 5-bit groups fall within the current byte, modulo 8,
                // and carry holds the previous byte's high bits that have not been emitted yet.
                int bitOffset = 0;
                int carry = 0;
                int byteIndex = 0;
                int step = 0;
                while (step < idWithCrc.Length)
                {
                    // With bitOffset at zero the symbol is the byte's low 5 bits; otherwise the
                    // carried bits form its low part and this byte's low bits are shifted in above
                    // them. Trace: byte 0 gives bits 0-4 and carries 3 bits, byte 1 completes that
                    // symbol with 2 bits, then gives bits 2-6 and carries 1.
                    codeChars.Add((bitOffset == 0) ? KeyAlphabet[idWithCrc[byteIndex] & 0x1f] : KeyAlphabet[(carry | (idWithCrc[byteIndex] << (8 - bitOffset))) & 0x1f]);
                    bitOffset = (bitOffset + 5) & 7;
                    // An offset of 3 or less means a whole second group of 5 bits remains in this
                    // byte, so another symbol is taken from it.
                    if (bitOffset <= 3)
                    {
                        codeChars.Add(KeyAlphabet[(idWithCrc[byteIndex] >> bitOffset) & 0x1f]);
                        bitOffset = (bitOffset + 5) & 7;
                    }
                    // Keeps the byte's high bits that no symbol has used yet for the next byte;
                    // after a 0 offset nothing is pending, and the next symbol ignores carry.
                    carry = (idWithCrc[byteIndex] >> bitOffset) & 0x1f;
                    byteIndex++;
                    step++;
                }
                // Flushes leftover bits when the input does not end on a 5-bit boundary; five
                // bytes make eight symbols, so with 10 bytes the offset ends at 0 and nothing is
                // added.
                if (bitOffset != 0)
                {
                    codeChars.Add(KeyAlphabet[carry & 0x1f]);
                }
                string machineCode = new string(codeChars.ToArray());
                // Dashes go in at 12, then 8, then 4, so each insertion leaves the earlier
                // positions unchanged and 16 symbols become four groups of four, such as
                // ABCD-EFGH-JKLM-NPRS. The file sits beside the executing assembly and is named
                // application_code_1.MLK.
                string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" + applicationName + "_" + machineCode.Insert(12, "-").Insert(8, "-").Insert(4, "-").ToUpper() + "_" + 1 + ".MLK";
                StringBuilder lpReturnedString = new StringBuilder(0x100);
                // A missing file or CODE entry leaves an empty string, and values longer than the
                // 256-character buffer are cut short.
                GetPrivateProfileString("LORREVEXLicenser", "CODE", "", lpReturnedString, (uint)lpReturnedString.Capacity, path);
                string licenseCode = lpReturnedString.ToString();
                lpReturnedString = new StringBuilder(0x100);
                GetPrivateProfileString("LORREVEXLicenser", "KEY", "", lpReturnedString, (uint)lpReturnedString.Capacity, path);
                string licenseKey = lpReturnedString.ToString();
                // CODE must equal applicationName exactly, including case; otherwise this ID is
                // skipped without computing a key.
                if (licenseCode == applicationName)
                {
                    // Keeps only 0-9 and A-Z. The machine code above uses only alphabet symbols
                    // and has no dashes, so it passes through whole.
                    string normalizedCode = string.Empty;
                    string upperCode = machineCode.ToUpper();
                    int position = 0;
                    while (position < upperCode.Length)
                    {
                        char c = upperCode[position];
                        if (((c >= '0') && (c <= '9')) || ((c >= 'A') && (c <= 'Z')))
                        {
                            normalizedCode = normalizedCode + c;
                        }
                        position++;
                    }
                    // The key is derived from the text code:application:1, for example
                    // ABCDEFGHJKLMNPRS:MyApp:1, using the same MD5 fold, CRC-16 and base-32 steps
                    // as the machine code, so it also comes out as 16 symbols.
                    byte[] keyHash = new MD5CryptoServiceProvider().ComputeHash(Encoding.Default.GetBytes(string.Format("{0}:{1}:{2}", normalizedCode, applicationName, 1)));
                    List<byte> keyBytes = new List<byte>();
                    keyBytes.AddRange(BitConverter.GetBytes((int)(BitConverter.ToInt32(keyHash, 0) ^ BitConverter.ToInt32(keyHash, 8))));
                    keyBytes.AddRange(BitConverter.GetBytes((int)(BitConverter.ToInt32(keyHash, 4) ^ BitConverter.ToInt32(keyHash, 12))));
                    byte[] foldedKey = keyBytes.ToArray();
                    ushort[] keyTable = new ushort[0x100];
                    ushort keyCrc = 0xffff;
                    for (int m = 0; m < keyTable.Length; m++)
                    {
                        ushort tableValue = 0;
                        ushort shifted = (ushort)(m << 8);
                        for (int n = 0; n < 8; n++)
                        {
                            if (((tableValue ^ shifted) & 0x8000) != 0)
                            {
                                tableValue = (ushort)((tableValue << 1) ^ 0x1021);
                            }
                            else
                            {
                                tableValue = (ushort)(tableValue << 1);
                            }
                            shifted = (ushort)(shifted << 1);
                        }
                        keyTable[m] = tableValue;
                    }
                    for (int m = 0; m < foldedKey.Length; m++)
                    {
                        keyCrc = (ushort)((keyCrc << 8) ^ keyTable[(keyCrc >> 8) ^ (0xff & foldedKey[m])]);
                    }
                    keyBytes.AddRange(BitConverter.GetBytes(keyCrc));
                    byte[] keyWithCrc = keyBytes.ToArray();
                    List<char> keyChars = new List<char>();
                    int keyBitOffset = 0;
                    int keyCarry = 0;
                    int keyByteIndex = 0;
                    int keyStep = 0;
                    while (keyStep < keyWithCrc.Length)
                    {
                        keyChars.Add((keyBitOffset == 0) ? KeyAlphabet[keyWithCrc[keyByteIndex] & 0x1f] : KeyAlphabet[(keyCarry | (keyWithCrc[keyByteIndex] << (8 - keyBitOffset))) & 0x1f]);
                        keyBitOffset = (keyBitOffset + 5) & 7;
                        if (keyBitOffset <= 3)
                        {
                            keyChars.Add(KeyAlphabet[(keyWithCrc[keyByteIndex] >> keyBitOffset) & 0x1f]);
                            keyBitOffset = (keyBitOffset + 5) & 7;
                        }
                        keyCarry = (keyWithCrc[keyByteIndex] >> keyBitOffset) & 0x1f;
                        keyByteIndex++;
                        keyStep++;
                    }
                    if (keyBitOffset != 0)
                    {
                        keyChars.Add(KeyAlphabet[keyCarry & 0x1f]);
                    }
                    // Formatted like the machine code, as four dash-separated groups of four
                    // upper-case symbols.
                    string expectedKey = new string(keyChars.ToArray()).Insert(12, "-").Insert(8, "-").Insert(4, "-").ToUpper();
                    // An exact string comparison with the KEY value, so its dashes, case and
                    // surrounding whitespace must match.
                    if (expectedKey == licenseKey)
                    {
                        flag = true;
                        break;
                    }
                }
            }
            // Reached only when no ID matched in the first pass; it repeats the same derivation
            // with a different file location.
            if (!flag)
            {
                // The list was filled at the top of this call or an earlier one, so this block
                // only runs if it is still null.
                if (hardwareIds == null)
                {
                    hardwareIds = new List<string>();
                    List<string> diskSerials = new List<string>();
                    ManagementClass diskClass = new ManagementClass("Win32_DiskDrive");
                    foreach (ManagementBaseObject baseObject in diskClass.GetInstances())
                    {
                        ManagementObject managementObject = (ManagementObject)baseObject;
                        if (managementObject != null)
                        {
                            object serialValue = managementObject["SerialNumber"];
                            if (serialValue != null)
                            {
                                string serial = serialValue.ToString();
                                if ((serial != string.Empty) && (serial.Length == 0x11))
                                {
                                    diskSerials.Add(serial.Replace(":", "-"));
                                }
                            }
                        }
                    }
                    hardwareIds.AddRange(diskSerials);
                    List<string> macAddresses = new List<string>();
                    ManagementClass adapterClass = new ManagementClass("Win32_NetworkAdapter");
                    foreach (ManagementBaseObject baseObject in adapterClass.GetInstances())
                    {
                        ManagementObject managementObject = (ManagementObject)baseObject;
                        if (managementObject != null)
                        {
                            object macValue = managementObject["MacAddress"];
                            if (macValue != null)
                            {
                                string mac = macValue.ToString();
                                if ((mac != string.Empty) && (mac.Length == 0x11))
                                {
                                    macAddresses.Add(mac.Replace(":", "-"));
                                }
                            }
                        }
                    }
                    hardwareIds.AddRange(macAddresses);
                }
                foreach (string hardwareId in hardwareIds)
                {
                    byte[] idHash = new MD5CryptoServiceProvider().ComputeHash(Encoding.Default.GetBytes(hardwareId));
                    List<byte> idBytes = new List<byte>();
                    idBytes.AddRange(BitConverter.GetBytes((int)(BitConverter.ToInt32(idHash, 0) ^ BitConverter.ToInt32(idHash, 8))));
                    idBytes.AddRange(BitConverter.GetBytes((int)(BitConverter.ToInt32(idHash, 4) ^ BitConverter.ToInt32(idHash, 12))));
                    byte[] foldedId = idBytes.ToArray();
                    ushort[] crcTable = new ushort[0x100];
                    ushort crc = 0xffff;
                    for (int m = 0; m < crcTable.Length; m++)
                    {
                        ushort tableValue = 0;
                        ushort shifted = (ushort)(m << 8);
                        for (int n = 0; n < 8; n++)
                        {
                            if (((tableValue ^ shifted) & 0x8000) != 0)
                            {
                                tableValue = (ushort)((tableValue << 1) ^ 0x1021);
                            }
                            else
                            {
                                tableValue = (ushort)(tableValue << 1);
                            }
                            shifted = (ushort)(shifted << 1);
                        }
                        crcTable[m] = tableValue;
                    }
                    for (int m = 0; m < foldedId.Length; m++)
                    {
                        crc = (ushort)((crc << 8) ^ crcTable[(crc >> 8) ^ (0xff & foldedId[m])]);
                    }
                    idBytes.AddRange(BitConverter.GetBytes(crc));
                    byte[] idWithCrc = idBytes.ToArray();
                    List<char> codeChars = new List<char>();
                    int bitOffset = 0;
                    int carry = 0;
                    int byteIndex = 0;
                    int step = 0;
                    while (step < idWithCrc.Length)
                    {
                        codeChars.Add((bitOffset == 0) ? KeyAlphabet[idWithCrc[byteIndex] & 0x1f] : KeyAlphabet[(carry | (idWithCrc[byteIndex] << (8 - bitOffset))) & 0x1f]);
                        bitOffset = (bitOffset + 5) & 7;
                        if (bitOffset <= 3)
                        {
                            codeChars.Add(KeyAlphabet[(idWithCrc[byteIndex] >> bitOffset) & 0x1f]);
                            bitOffset = (bitOffset + 5) & 7;
                        }
                        carry = (idWithCrc[byteIndex] >> bitOffset) & 0x1f;
                        byteIndex++;
                        step++;
                    }
                    if (bitOffset != 0)
                    {
                        codeChars.Add(KeyAlphabet[carry & 0x1f]);
                    }
                    string machineCode = new string(codeChars.ToArray());
                    // Unlike the first pass, this passes a bare file name with no directory,
                    // leaving GetPrivateProfileString to apply its own rule for names that are not
                    // full paths.
                    string licensePath = string.Empty + applicationName + "_" + machineCode.Insert(12, "-").Insert(8, "-").Insert(4, "-").ToUpper() + "_1.MLK";
                    StringBuilder codeBuilder = new StringBuilder(0x100);
                    GetPrivateProfileString("LORREVEXLicenser", "CODE", "", codeBuilder, (uint)codeBuilder.Capacity, licensePath);
                    string licenseCode = codeBuilder.ToString();
                    // A fresh buffer is used for KEY, so nothing from the CODE value can remain in
                    // it.
                    StringBuilder keyBuilder = new StringBuilder(0x100);
                    GetPrivateProfileString("LORREVEXLicenser", "KEY", "", keyBuilder, (uint)keyBuilder.Capacity, licensePath);
                    string licenseKey = keyBuilder.ToString();
                    // The same exact CODE check as in the first pass.
                    if (licenseCode == applicationName)
                    {
                        string normalizedCode = string.Empty;
                        string upperCode = machineCode.ToUpper();
                        int position = 0;
                        while (position < upperCode.Length)
                        {
                            char c = upperCode[position];
                            if (((c >= '0') && (c <= '9')) || ((c >= 'A') && (c <= 'Z')))
                            {
                                normalizedCode = normalizedCode + c;
                            }
                            position++;
                        }
                        // The key source text and derivation are the same as in the first pass, so
                        // both passes accept the same KEY for a given ID.
                        byte[] keyHash = new MD5CryptoServiceProvider().ComputeHash(Encoding.Default.GetBytes(string.Format("{0}:{1}:{2}", normalizedCode, applicationName, 1)));
                        List<byte> keyBytes = new List<byte>();
                        keyBytes.AddRange(BitConverter.GetBytes((int)(BitConverter.ToInt32(keyHash, 0) ^ BitConverter.ToInt32(keyHash, 8))));
                        keyBytes.AddRange(BitConverter.GetBytes((int)(BitConverter.ToInt32(keyHash, 4) ^ BitConverter.ToInt32(keyHash, 12))));
                        byte[] foldedKey = keyBytes.ToArray();
                        ushort[] keyTable = new ushort[0x100];
                        ushort keyCrc = 0xffff;
                        for (int m = 0; m < keyTable.Length; m++)
                        {
                            ushort tableValue = 0;
                            ushort shifted = (ushort)(m << 8);
                            for (int n = 0; n < 8; n++)
                            {
                                if (((tableValue ^ shifted) & 0x8000) != 0)
                                {
                                    tableValue = (ushort)((tableValue << 1) ^ 0x1021);
                                }
                                else
                                {
                                    tableValue = (ushort)(tableValue << 1);
                                }
                                shifted = (ushort)(shifted << 1);
                            }
                            keyTable[m] = tableValue;
                        }
                        for (int m = 0; m < foldedKey.Length; m++)
                        {
                            keyCrc = (ushort)((keyCrc << 8) ^ keyTable[(keyCrc >> 8) ^ (0xff & foldedKey[m])]);
                        }
                        keyBytes.AddRange(BitConverter.GetBytes(keyCrc));
                        byte[] keyWithCrc = keyBytes.ToArray();
                        List<char> keyChars = new List<char>();
                        int keyBitOffset = 0;
                        int keyCarry = 0;
                        int keyByteIndex = 0;
                        int keyStep = 0;
                        while (keyStep < keyWithCrc.Length)
                        {
                            keyChars.Add((keyBitOffset == 0) ? KeyAlphabet[keyWithCrc[keyByteIndex] & 0x1f] : KeyAlphabet[(keyCarry | (keyWithCrc[keyByteIndex] << (8 - keyBitOffset))) & 0x1f]);
                            keyBitOffset = (keyBitOffset + 5) & 7;
                            if (keyBitOffset <= 3)
                            {
                                keyChars.Add(KeyAlphabet[(keyWithCrc[keyByteIndex] >> keyBitOffset) & 0x1f]);
                                keyBitOffset = (keyBitOffset + 5) & 7;
                            }
                            keyCarry = (keyWithCrc[keyByteIndex] >> keyBitOffset) & 0x1f;
                            keyByteIndex++;
                            keyStep++;
                        }
                        if (keyBitOffset != 0)
                        {
                            keyChars.Add(KeyAlphabet[keyCarry & 0x1f]);
                        }
                        // Compares the formatted expected key with the KEY read from the
                        // bare-named file.
                        if (new string(keyChars.ToArray()).Insert(12, "-").Insert(8, "-").Insert(4, "-").ToUpper() == licenseKey)
                        {
                            flag = true;
                            break;
                        }
                    }
                }
            }
            // Stays false unless one of the two passes found a file whose CODE and KEY both
            // matched.
            return flag;
        }
    }
}
