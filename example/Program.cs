using System;
using Plus.EverDrv;

namespace Example
{
    /// <summary>
    /// Loads the saved settings and prints them; given a user name, password and notebook, sets
    /// them and saves them when they are valid.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            UserInfo ui = UserInfo.ReadFile();
            Console.WriteLine("loaded: user name '{0}', notebook '{1}', valid {2}", ui.UserName, ui.NoteBook, ui.IsValid());
            if (args.Length == 3)
            {
                ui.UserName = args[0];
                ui.Password = args[1];
                ui.NoteBook = args[2];
                bool valid = ui.IsValid();
                Console.WriteLine("valid {0}", valid);
                if (valid)
                {
                    ui.WriteFile();
                }
            }
            Console.WriteLine("config folder: {0}", UserInfo.GetFolderNameForConfigFile());
        }
    }
}
