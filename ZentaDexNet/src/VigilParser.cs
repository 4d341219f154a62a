/*
 * Parses a server reply into a table in which the first row names the columns and later rows hold
 * values, read one row at a time through a cursor. After assigning Data, DataEnd must be called
 * before Field or the cursor methods see it.
 */
namespace ZentaDex.Net;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

public class VigilParser {
    /// <summary>
    /// Rows are split on char 5 and columns on char 4.
    /// </summary>
    const char ROW_DELIM = (char)5;
    const char COL_DELIM = (char)4;

    const string ENCRYPT_HASH = "<ENCRYPTION_PASSPHRASE>";
    const string ENCRYPT_B64_V0 = "CSIB640";

    public bool WasEncrypted { get; private set; }

    public string Data { get; set; } = "";

    readonly Dictionary<string, int> columnIndices = new Dictionary<string, int>();
    readonly List<string[]> parsedRows = new List<string[]>();

    public void DataEnd() {
        columnIndices.Clear();
        parsedRows.Clear();

        currentRow = 0;

        if (string.IsNullOrEmpty(Data)) {
            return;
        }

        // After this prefix the payload is Base64. The key is the MD5 hash of ENCRYPT_HASH, the
        // bytes go through RC4.Decrypt, and Data is replaced by the decoded text.
        if (Data.StartsWith(ENCRYPT_B64_V0)) {
            var hasher = MD5.Create();
            var b0 = hasher.ComputeHash(Encoding.Default.GetBytes(ENCRYPT_HASH));
            var b1 = Convert.FromBase64String(Data.Substring(ENCRYPT_B64_V0.Length));
            var b2 = RC4.Decrypt(b0, b1);

            Data = Encoding.Default.GetString(b2);

            // So user can know when an encrypted stream has been decrypted
            WasEncrypted = true;
        }

        bool bHeader = true;

        int columnIndex = 0;

        foreach (var rowStr in Data.Split(ROW_DELIM)) {
            if (bHeader) {
                bHeader = false;

                foreach (var fieldName in rowStr.Split(COL_DELIM)) {
                    // A repeated column name keeps the index of its last occurrence.
                    this.columnIndices[fieldName] = columnIndex++;
                }
            } else if (!string.IsNullOrEmpty(rowStr)) {
                this.parsedRows.Add(rowStr.Split(COL_DELIM));
            }
        }
    }

    public List<string> FieldNames => this.columnIndices.Keys.ToList();

    public string Field(string key, string defaultValue = "") {
        if (this.IsEOF()) {
            return defaultValue;
        }

        if (this.columnIndices.TryGetValue(key, out var colIdx)) {
            return this.parsedRows[this.currentRow][colIdx];
        }

        return defaultValue;
    }

    int currentRow;

    public void MoveFirst() {
        this.currentRow = 0;
    }

    /// <summary>
    /// The cursor stops at the row count, which IsEOF reports as the end.
    /// </summary>
    public void MoveNext() {
        if (!this.IsEOF()) {
            this.currentRow++;
        }
    }

    public void MovePrevious() {
        if (this.currentRow > 0) {
            this.currentRow--;
        }
    }

    public bool IsEOF() {
        return this.currentRow >= this.parsedRows.Count;
    }
}
