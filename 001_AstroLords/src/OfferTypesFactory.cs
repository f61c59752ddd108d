/*
 * Maps an offer action type to its config subclass and to the object that performs the action.
 * Keep the two switches in step, or an offer parsed with a type will have no performer.
 */
using Astrolords.Datatypes;

public static class OfferTypesFactory
{
    public static ConfigOffer CreateConfig(ConfigOfferwall.Type actionType, string picURL, CommandData actionButtonData)
    {
        switch (actionType)
        {
            case ConfigOfferwall.Type.OpenURL:
                return new ConfigOfferOpenURL(picURL, actionButtonData);
            case ConfigOfferwall.Type.PMAdmins:
                return new ConfigOfferPMAdmins(picURL, actionButtonData);
            case ConfigOfferwall.Type.LoginViaVK:
                return new ConfigOfferLoginVK(picURL, actionButtonData);
            // Unknown or None types fall back to a plain config of type None.
            default:
                return new ConfigOffer(ConfigOfferwall.Type.None, picURL);
        }
    }

    public static IOfferAction CreateActionPerformer(ConfigOfferwall.Type actionType)
    {
        switch (actionType)
        {
            case ConfigOfferwall.Type.OpenURL:
                return new ActionOfferOpenURL();
            case ConfigOfferwall.Type.PMAdmins:
                return new ActionOfferPMAdmins();
            case ConfigOfferwall.Type.LoginViaVK:
                return new ActionOfferLoginVK();
            default:
                // A null performer makes OfferView show an unknown-action alert instead of running
                // anything.
                return null;
        }
    }
}
