/*
 * Plain data carrier for an effect panel: background and content image names, title and
 * description text, and optional confirm and close callbacks.
 */
using DG.Tweening;
using System;
using Ixberex;
using UnityEngine;
using UnityEngine.UI;
namespace SydaTia.Game
{
    public class EffectActivePanelData
    {
        public System.Action confirmCallback;
        public System.Action closeCallback;
        public string bgImageName = string.Empty;
        public string titleText = string.Empty;
        public string descriptionText = string.Empty;
        public string contentImageName = string.Empty;

        /// <summary>
        /// Every field is overwritten by the arguments, so the empty-string defaults hold only if
        /// empty strings are passed. Callbacks that are left out stay null.
        /// </summary>
        public EffectActivePanelData(string bgImageName, string titleText, string descriptionText, string contentImageName, Action confirmCallback = null, Action closeCallback = null)
        {
            this.bgImageName = bgImageName;
            this.titleText = titleText;
            this.descriptionText = descriptionText;
            this.contentImageName = contentImageName;
            this.confirmCallback = confirmCallback;
            this.closeCallback = closeCallback;
        }
    }
}
