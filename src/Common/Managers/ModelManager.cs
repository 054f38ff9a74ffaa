using System;

namespace Common.Managers
{
    /// <summary>
    /// The maker's remote settings: the more-games (sog) link, the banner and the ad contexts,
    /// here plain values that the scene sets.
    /// </summary>
    public class ModelManager : Manager
    {
        public SOGModel sog = new SOGModel();
        public GlobalBannerModel globalBanner = new GlobalBannerModel();
        public AdRequirementsModel adRequirements = new AdRequirementsModel();
    }

    [Serializable]
    public class SOGModel
    {
        public bool _Enabled;
        public string _URL = string.Empty;

        public bool IsSOGEnabled()
        {
            return _Enabled;
        }

        public string GetSOGURL()
        {
            return _URL;
        }
    }

    [Serializable]
    public class GlobalBannerModel
    {
        public bool _Show;

        public bool HasToShowGlobalBanner()
        {
            return _Show;
        }
    }

    /// <summary>
    /// The contexts in which an interstitial may be shown.
    /// </summary>
    [Serializable]
    public class AdRequirementsModel
    {
        public string[] _Contexts = new string[0];

        public bool HasToShowAdForContext(string context)
        {
            return Array.IndexOf(_Contexts, context) >= 0;
        }
    }
}
