using System;

namespace FenleLin.Helpers
{
    /// <summary>
	/// An output function with its group, name, index and optional user text
	/// </summary>
	public class OutputFunctionTextIndex
    {
        /// <summary>
        /// Stays null except when the four-argument constructor is used; NameWithUserText then adds
        /// the text of this setting.
        /// </summary>
        ECUCom.ECUSetting linkedUserNameTextSetting = null;

        /// <summary>
        /// Constructor with group info
        /// </summary>
        /// <param name="group"></param>
        /// <param name="name"></param>
        /// <param name="i"></param>
        public OutputFunctionTextIndex(string group, string name, int i)
        {
            this.Group = group;
            this.Name = name;
            this.Index = i;
        }

        /// <summary>
        /// Constructor with a pointer to the settings object that holds the output function text (when outpur function is set to general lua text output 1-5)
        /// </summary>
        /// <param name="group"></param>
        /// <param name="name"></param>
        /// <param name="i"></param>
        /// <param name="userTextSetting"></param>
        public OutputFunctionTextIndex(string group, string name, int i, ECUCom.ECUSetting userTextSetting)
        {
            this.Group = group;
            this.Name = name;
            this.Index = i;
            this.linkedUserNameTextSetting = userTextSetting;
        }

        /// <summary>
        /// Constructor, a bit skimp variant of OutputFunctionGroupIndex,  with no group info
        /// </summary>
        /// <param name="name"></param>
        /// <param name="i"></param>
        public OutputFunctionTextIndex(string name, int i)
        {
            // Placeholder group so that Group is never null for entries made without group info.
            this.Group = "No group!!";
            this.Name = name;
            this.Index = i;
        }

        /// <summary>
        /// Output group of the function
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// The name of the output function
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The index (output function number) of the output function
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// The name of the output function with any user names (lua output function naming)
        /// </summary>
        public string NameWithUserText
        {
            // The user text is read each time, so changes to the linked setting show up at once.
            // An empty text leaves Name as it is; otherwise "Name (text)" is returned.
            get
            {
                string name = Name;

                if(linkedUserNameTextSetting != null)
                {
                    if(linkedUserNameTextSetting.ValueString != "")
                    {
                        name = name + " (" + linkedUserNameTextSetting.ValueString + ")"; 
                    }
                }

                return name;
            }
        }
    }
}
