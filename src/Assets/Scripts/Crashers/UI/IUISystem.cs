/*
 * Declares a serializable container of UI tabs by specializing the generic unified container for
 * IUITab.
 */
using System;
using UnityEngine;
using Happy;
using HappyTools;
using Crashers.UI;

namespace Crashers.UI
{
    [System.Serializable]
    public class IUITabContainer : IUnifiedContainer<IUITab>
    {
        //IUITabContainer representing implementation for IUnifiedContainer
    }
}
