/*
 * Holds one contact detail's name, type and flags as a Java object, so Android APIs can carry it.
 */
using Java.Lang;
using System;

namespace WelvaFen.Logics.Contacts
{
    public class DetailOfContact : Java.Lang.Object
    {
        public string detailName { get; set; }
        public DetailOfContactTypes detailType { get; set; }
        public bool isHubOpen { get; set; }
        public string isSuperPrimary { get; set; }
    }
}
