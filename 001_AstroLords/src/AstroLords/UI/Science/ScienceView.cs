/*
 * Holds the scene objects for the science screen and releases them on Dealloc.
 */
using System;
using AstroLords.Core;
using AstroLords.Buffs;
using AstroLords.Collections;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Services;
using UnityEngine;

namespace AstroLords.UI.Science
{
    [System.Serializable]
    public sealed class ScienceView : BaseView
    {
        public GameObject popUpWrapper;
        public GameObject baseGui;
        public GameObject mainCamera;
        public TextAsset[] configTexts;

        public override GameObject[] getViewObjects {
	        get {
				// A new single-element array is built on every read, and only baseGui is reported
				// as a view object.
				return new[] {baseGui};
			}
        }

        public override void Dealloc() {
			popUpWrapper = null;
			baseGui = null;
			configTexts = null;
			mainCamera = null;
        }
    }
}
