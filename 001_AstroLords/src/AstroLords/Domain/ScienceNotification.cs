/*
 * Reads the science item nested under "data" and then "scienceItem". It builds a key from the
 * item's category and name, then formats the localized science title into the message.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    public sealed class ScienceNotification : Notification
    {
        public const string NOTIFICATION_FORMAT = "SCINCE_NOTIFICATION_FORMAT";

        public readonly CommandData data;

        public readonly string key;

        public ScienceNotification(CommandData data) : base(data)
        {
            data = data.GetCommandData("data");
            data = data.GetCommandData("scienceItem");
            this.data = data;

			string name = data.GetString("name");
			// The key joins the category's enum name and the item name with an underscore.
			key = EnumUtils.parse<TreeScienceType>(data.GetInt("category")).ToString()
				+ "_"
				+ name;

			string title = AstroLordsLocalization.getFormat("sciences_{0}_title", name);
			Message = string.Format(AstroLordsLocalization.getValue(ScienceNotification.NOTIFICATION_FORMAT), title);
        }
    }
}
