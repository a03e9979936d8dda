/*
 * Holds account settings (user name, password, notebook, note store, access token and a format
 * version) and checks the user name, password and notebook against length and character rules.
 * They are stored as six length-prefixed UTF-8 strings, encrypted by EncDec, in a file under a
 * per-application config folder. The file has no field names, so WriteFile and ReadFile must list
 * the fields in the same order. ReadFile falls back to constructor defaults when the file does not
 * exist.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Plus.EverDrv
{
    [Serializable]
    public class UserInfo
    {
        private const string FILE_NAME = "EverDrv.bin";

        /// <summary>
        /// Accepts 1 to 64 characters: a single letter or digit, or a letter or digit, then up to
        /// 62 letters, digits, underscores or hyphens, then a final letter or digit. For example,
        /// "a-b" matches, while "a-" and "_a" do not.
        /// </summary>
        private const string _EDAM_USER_USERNAME_REGEX = @"^[a-zA-Z0-9]([a-zA-Z0-9_-]{0,62}[a-zA-Z0-9])?$";

        public string Version { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string NoteBook { get; set; }

        public string NoteStore { get; set; }

        public string AccessToken { get; set; }

        /// <summary>
        /// These defaults are also what ReadFile returns when no file exists, so IsValid stays
        /// false until UserName and Password are set.
        /// </summary>
        public UserInfo()
        {
            this.Version = "2";
            this.UserName = "";
            this.Password = "";
            this.NoteBook = "SAMPLE UPIC";
            this.NoteStore = "";
            this.AccessToken = "";
        }

        public void WriteFile()
        {
            // オブジェクトの内容を保存する
            MemoryStream ms = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ms, Encoding.UTF8);
            // Null properties are written as empty strings because BinaryWriter rejects null
            // strings. This keeps the file at exactly six entries, and ReadFile returns "" for
            // these fields.
            writer.Write(this.Version ?? "");
            writer.Write(this.UserName ?? "");
            writer.Write(this.Password ?? "");
            writer.Write(this.NoteBook ?? "");
            writer.Write(this.NoteStore ?? "");
            writer.Write(this.AccessToken ?? "");
            writer.Flush();

            // ファイル保存形式を暗号化する。
            byte[] encryptedBuf = EncDec.EncryptByteArray(ms.ToArray());
            // ファイルにセーブする。
            string filename = GetFolderNameForConfigFile() + "\\" + FILE_NAME;
            // FileMode.Create overwrites any earlier file, and FileShare.None keeps other openers
            // out until Close.
            Stream outputStream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None);
            outputStream.Write(encryptedBuf, 0, encryptedBuf.Length);
            outputStream.Close();
        }

        public static UserInfo ReadFile()
        {
            UserInfo ui = null;
            // ファイルからユーザー情報を読み込む
            string filename = GetFolderNameForConfigFile() + "\\" + FILE_NAME;
            if (File.Exists(filename) == true)
            {
                using (Stream inputStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // 配列の初期化(ファイルサイズ分)
                    byte[] readBuf = new byte[inputStream.Length];
                    //配列に読み取ったファイルの内容を格納。戻り値は読み取ったサイズ
                    inputStream.Read(readBuf, 0, readBuf.Length);
                    // The whole file is decrypted, then the strings are read back in the order
                    // WriteFile wrote them. If the file fails to decrypt or holds fewer than six
                    // strings, DecryptArray or ReadString throws out of this method.
                    MemoryStream ms = new MemoryStream(EncDec.DecryptArray(readBuf));
                    BinaryReader reader = new BinaryReader(ms, Encoding.UTF8);
                    ui = new UserInfo();
                    ui.Version = reader.ReadString();
                    ui.UserName = reader.ReadString();
                    ui.Password = reader.ReadString();
                    ui.NoteBook = reader.ReadString();
                    ui.NoteStore = reader.ReadString();
                    ui.AccessToken = reader.ReadString();
                }
            }
            else
            {
                ui = new UserInfo();
            }

            return ui;
        }

        //
        // EverNote関連パラメータ
        //
        /// <summary>
        /// ユーザー名最大長
        /// </summary>
        public int UserNameLenMax
        {
            get { return 64; }
        }

        /// <summary>
        /// ユーザー名最小長
        /// </summary>
        public int UserNameLenMin
        {
            get { return 1; }
        }

        /// <summary>
        /// Rejects null or empty names first, then names outside the length limits, then names that
        /// do not match the pattern.
        /// </summary>
        private bool IsValidUserName()
        {
            bool ret = false;
            if (!String.IsNullOrEmpty(this.UserName))
            {
                if (this.UserName.Length >= UserNameLenMin && this.UserName.Length <= UserNameLenMax)
                {
                    if (Regex.IsMatch(this.UserName, _EDAM_USER_USERNAME_REGEX))
                    {
                        ret = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// パスワード最大長
        /// </summary>
        public int PasswordLenMax
        {
            get { return 64; }
        }

        /// <summary>
        /// パスワード最小長
        /// </summary>
        public int PasswordLenMin
        {
            get { return 6; }
        }

        private bool IsValidPassword()
        {
            bool ret = false;
            if (!String.IsNullOrEmpty(this.Password))
            {
                // Only length is checked: "abcdef" (6 characters) passes, "abcde" fails, and any
                // characters are accepted.
                if (this.Password.Length >= PasswordLenMin && this.Password.Length <= PasswordLenMax)
                {
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// ノートブック最大長
        /// </summary>
        public int NotebokkLenMax
        {
            get { return 100; }
        }

        /// <summary>
        /// ノートブック最小長
        /// </summary>
        public int NotebokkLenMin
        {
            get { return 1; }
        }

        private bool IsValidNotebook()
        {
            bool ret = false;
            if (!String.IsNullOrEmpty(this.NoteBook))
            {
                if (this.NoteBook.Length >= NotebokkLenMin && this.NoteBook.Length <= NotebokkLenMax)
                {
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// ユーザー情報の正当性を判定する
        /// </summary>
        public bool IsValid()
        {
            // User name, password and notebook must all pass; NoteStore, AccessToken and Version
            // are not checked.
            bool ret = false;

            if (IsValidUserName())
            {
                if (IsValidPassword())
                {
                    if (IsValidNotebook())
                    {
                        ret = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the executable's directory without a trailing backslash. WriteFile and ReadFile
        /// append "\\" and the file name to folders built from it.
        /// </summary>
        private static string GetExeFolderName()
        {
            string exeFileName = System.Windows.Forms.Application.ExecutablePath;
            // 実行ファイルを含めたディレクトリ名抽出
            exeFileName = Path.GetDirectoryName(exeFileName);
            // 最終文字に\\の有無を判定
            if (!exeFileName.EndsWith("\\"))
            {
                return exeFileName;
            }
            else
            {
                return exeFileName.Substring(0, exeFileName.Length - 1);    // 最終の1文字(\\)削除
            }
        }

        /// <summary>
        /// 実行ディレクトリではなく、設定系保管先を取得する
        /// </summary>
        public static string GetFolderNameForConfigFile()
        {
            string retFolderName = String.Empty;
            // On Windows major version 6 or below, settings go under ProgramData, in a subfolder
            // named after the executable's folder. On later versions, or when ProgramData is
            // unset, they sit beside the executable.
            if (Environment.OSVersion.Version.Major <= 6)
            {
                string folder = Environment.GetEnvironmentVariable("ProgramData");
                if (!String.IsNullOrEmpty(folder))
                {
                    // 最終文字に\\の有無を判定
                    folder = folder.EndsWith("\\") ? folder.Substring(0, folder.Length - 1) : folder;

                    string exeFolderName = GetExeFolderName();
                    string exeDirName = Path.GetDirectoryName(exeFolderName);       // 実行フォルダの親ディレクトリ名が戻る。

                    // Removing the parent path's length from the executable folder leaves its last
                    // segment with a leading separator. For example, "C:\Apps\Tool" under
                    // "C:\Apps" gives "\Tool", which is appended after ProgramData and "\\".
                    retFolderName = folder + "\\" + exeFolderName.Substring(exeDirName.Length);
                }
                else
                {
                    retFolderName = GetExeFolderName();
                }
            }
            else
            {
                retFolderName = GetExeFolderName();
            }
            return retFolderName;
        }
    }
}
