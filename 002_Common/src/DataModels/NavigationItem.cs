/*
 * Carries the navigation response: app version and update flags, the store, the signed-in user,
 * the grouped menu entries and two invisibility settings.
 */
using Common.Models;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace Common.DataModels
{
    public class NavigationItem
    {
        public bool HideByVersion { get; set; }
        public bool Debug { get; set; }
        public bool WebTracking { get; set; }
        public VersionItem Version { get; set; }
        public bool Updatable { get; set; }
        public string Store { get; set; }
        public NavigationUserItem User { get; set; }
        /// <summary>
        /// Each string key maps to its own list of menu entries, and a List keeps the entries in
        /// the order they were added.
        /// </summary>
        public Dictionary<string, List<NavigationListItem>> Navigation { get; set; }
        public bool InvisibleBrowse { get; set; }
        public bool InvisibleOnlineStatus { get; set; }
    }
}
