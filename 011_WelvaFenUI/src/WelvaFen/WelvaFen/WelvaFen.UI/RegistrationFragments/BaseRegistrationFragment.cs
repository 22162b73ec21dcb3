/*
 * Base for registration screens: each must implement ClearInternalObjects, and Dispose disposes an
 * object only when it is not null.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using WelvaFen.Helpers;

namespace WelvaFen.RegistrationFragments
{
    internal abstract class BaseRegistrationFragment : Fragment
    {
        public abstract void ClearInternalObjects();
        protected void Dispose(IDisposable obj)
        {
            if (obj != null) obj.Dispose();
        }
    }
}
