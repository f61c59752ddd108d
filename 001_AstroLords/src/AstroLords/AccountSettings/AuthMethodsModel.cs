/*
 * Holds the current player's sign-in methods as an AuthType-to-identifier map and notifies
 * observers whenever it changes. A single instance is created lazily; ResetCurrPlayerInstance
 * drops it, so the next access starts uninited. Writes come only through the explicit
 * IModelControllable members.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Observers;
using UnityEngine;

namespace AstroLords.AccountSettings
{
    public class AuthMethodsModel : Observable, IModelControllable
    {
        private static AuthMethodsModel _currPlayerInstance;
        private Dictionary<AuthType, string> _presentAuthMethods;

        public static AuthMethodsModel CurrPlayerInstance
        {
            get
            {
                if (_currPlayerInstance == null)
                {
                    _currPlayerInstance = new AuthMethodsModel();
                }
                return _currPlayerInstance;
            }
        }

        public static void ResetCurrPlayerInstance()
        {
            _currPlayerInstance = null;
        }

        public bool Inited { get; private set; }

        /// <summary>
        /// Replaces the map wholesale and marks the model inited.
        /// </summary>
        void IModelControllable.SetAuthMethods(Dictionary<AuthType, string> presentAuthMethods)
        {
            _presentAuthMethods = presentAuthMethods;
            Inited = true;
            NotifyObservers();
        }

        /// <summary>
        /// Adds to the current map, so SetAuthMethods must run first and LOGIN must be absent.
        /// </summary>
        void IModelControllable.SetLogin(string login)
        {
            _presentAuthMethods.Add(AuthType.LOGIN, login);
            NotifyObservers();
        }

        /// <summary>
        /// Returns false before init instead of reading the map.
        /// </summary>
        public bool AuthorizationMethodExists(AuthType method)
        {
            if (!Inited)
                return false;
            return _presentAuthMethods.ContainsKey(method);
        }

        /// <summary>
        /// Logs an error if the model is not inited but still indexes the map. The indexer throws
        /// for a method the player lacks, so check AuthorizationMethodExists first.
        /// </summary>
        public string GetAuthorizationMethodIdentifier(AuthType method)
        {
            if (!Inited)
                Debug.LogError("AccountSettingsModel not inited");
            return _presentAuthMethods[method];
        }

        /// <summary>
        /// Returns the map's live Keys view, so later SetLogin additions show up in it.
        /// </summary>
        public IEnumerable<AuthType> GetAllPresentAuthorizationMethods()
        {
            if (!Inited)
                Debug.LogError("AccountSettingsModel not inited");
            return _presentAuthMethods.Keys;
        }
    }
}
