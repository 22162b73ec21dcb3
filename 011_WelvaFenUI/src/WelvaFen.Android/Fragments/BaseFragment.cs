/*
 * Defines the abstract base for fragments tied to a MainActivity. Subclasses must handle contact
 * state updates, server state responses, contact detail changes, contact list refreshes and
 * connectivity changes. Virtual members supply defaults for the title bar, the top menu, search
 * and analytics, and subclasses override only the ones they need. By default the title bar shows
 * the app name on the left and a menu icon in slot 5 that opens the activity's options menu. Slot
 * 4 gets an add-contact listener. Nested Java-backed listeners and a runnable each hold the
 * activity or list view they act on, and each fragment owns its own OutdatedContactsInfo.
 */
#region using

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Graphics.Drawables;
using Android.Hardware;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

using Java.Lang;

using WelvaFen.Analytics;
using WelvaFen.Helpers;
using WelvaFen.Logics.Database;
using WelvaFen.Logics.Server;

using Newtonsoft.Json;

using SharedCommuncationObjects;
using DataObjects.DataBaseObjects;
using WelvaFen.Logics;
using WelvaFen.Logics.Server.CommunicationHandlers;
using WelvaFen.Logics.Contacts;

#endregion

namespace WelvaFen.Fragments
{
  public abstract class BaseFragment : Fragment
  {
    #region Public Members...

    /// <summary>
    /// Parameterless path: m_MainActivity stays null here, which is why the left title text and the
    /// slot 5 image fall back to Global.s_GlobalContext.
    /// </summary>
    protected BaseFragment()
    {
      // Starts the tracked visible range with a last position of 5; the MainActivity constructor
      // does not set this field, so on that path it stays 0.
      m_LastVisiblePosition = 5;
    }

    /// <summary>
    /// Stores the host activity that the title listeners, the connectivity check and the title
    /// getters use.
    /// </summary>
    public BaseFragment(MainActivity mainActivity)
    {
      m_MainActivity = mainActivity;
    }

    public override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);
    }

    /// <summary>
    /// Reports m_IsFragmentContentAlreadyDisplayed; the base class never sets it, so it stays false
    /// unless a subclass assigns it.
    /// </summary>
    public bool GetIsFragmentContentAlreadyDisplayed()
    {
      return m_IsFragmentContentAlreadyDisplayed;
    }

    public abstract void ContactStateUpdated(State state);

    /// <summary>
    /// Awaited handler for a server response that wraps a list of states; each subclass decides how
    /// to apply them.
    /// </summary>
    public abstract Task ParseStatesResponse(BaseResponse<List<State>> result);

    public abstract void UpdateContactDetails(Contact contact, ContactUpdatedDetails_Base updatedContact, bool activeFragment);

    /// <summary>
    /// forceResend defaults to false, and its effect is defined by each subclass.
    /// </summary>
    public abstract void UpdateCurrentContacts(bool forceResend = false);

    public abstract void SetInternet(bool isConnected);

    public virtual void FragmentToBeDisplayed()
    {
      // Fragment won't do nothing as default. for inherited to overriden
    }

    /// <summary>
    /// The default of 0 means the base fragment reports no contacts of its own.
    /// </summary>
    public virtual int GetContactListCountForThisFragment()
    {
      return 0;
    }

    /// <summary>
    /// Queries connectivity through AndroidHelpers on every call and does not cache the value
    /// passed to SetInternet.
    /// </summary>
    public bool GetInternetConnected()
    {
      return AndroidHelpers.IsConnectedToInternet(m_MainActivity);
    }

    public virtual void LeavingFragment()
    {
      // Fragment won't do nothing as default. for inherited to override
    }

    public virtual bool GetShowActionBarShadow()
    {
      return false;
    }

    public virtual bool GetShowUserUpdateBottomRow()
    {
      return false;
    }

    public virtual Drawable GetLeftTitleOperationImage()
    {
      return null;
    }

    public virtual View.IOnClickListener GetLeftTitleOperationClickListener(ImageView imageView)
    {
      return null;
    }

    /// <summary>
    /// Uses the global context when no activity was given, so the app name still resolves for a
    /// fragment built with the parameterless constructor.
    /// </summary>
    public virtual string GetLeftTitleText()
    {
      return (m_MainActivity ?? Global.s_GlobalContext).Resources.GetString(Resource.String.app_name);
    }

    public virtual string GetRightTitleText()
    {
      return "";
    }

    public virtual Drawable GetRightTitleOperation1Image()
    {
      return null;
    }

    public virtual View.IOnClickListener GetRightTitleOperation1ClickListener()
    {
      return null;
    }

    public virtual Drawable GetRightTitleOperation2Image()
    {
      return null;
    }

    public virtual View.IOnClickListener GetRightTitleOperation2ClickListener()
    {
      return null;
    }

    public virtual Drawable GetRightTitleOperation3Image()
    {
      return null;
    }

    public virtual View.IOnClickListener GetRightTitleOperation3ClickListener()
    {
      return null;
    }

    public virtual Drawable GetRightTitleOperation4Image()
    {
      return null;
    }

    /// <summary>
    /// Slot 4 returns an add-contact listener by default, while GetRightTitleOperation4Image
    /// returns null for the same slot.
    /// </summary>
    public virtual View.IOnClickListener GetRightTitleOperation4ClickListener()
    {
      return new RightTitleOperationClickListener_AddNewContact(m_MainActivity);
    }

    public virtual Drawable GetRightTitleOperation5Image()
    {
      // Resolves the menu icon from the actionBarIconMenu attribute, using the global context when
      // no activity is set.
      return ResourcesUtils.resolveDrawable(m_MainActivity ?? Global.s_GlobalContext, Resource.Attribute.actionBarIconMenu);
    }

    public virtual View.IOnClickListener GetRightTitleOperation5ClickListener(ImageView imageView)
    {
      // Passes the image view along to the listener, which stores it; its click only opens the
      // activity's options menu.
      return new RightTitleOperationClickListener_Menu(m_MainActivity, imageView);
    }

    /// <summary>
    /// Returns false by default, so the base fragment adds no top menu items; HandlerTopMenuOptions
    /// likewise handles none.
    /// </summary>
    public virtual bool GetTopMenuOptions(IMenu menu)
    {
      return false;
    }

    public virtual bool HandlerTopMenuOptions(IMenuItem item)
    {
      return false;
    }

    /// <summary>
    /// NONE means the fragment reports no analytics window unless a subclass overrides this.
    /// </summary>
    public virtual AnalyticsWindowType GetMainAnalyticsFragmentName()
    {
      return AnalyticsWindowType.NONE;
    }

    public virtual void SearchContacts(string searchText)
    {
      // Fragment won't do nothing as default. for inherited to override
    }

    public virtual void ScrollToPosition(Int32 pos)
    {
      // Fragment won't do nothing as default. for inherited to override
    }

    public virtual Int32 GetSearchAmount()
    {
      return 0;
    }

    #endregion

    #region Click Listeners

    protected class RightTitleOperationClickListener_Menu : Java.Lang.Object, View.IOnClickListener
    {
      private MainActivity m_MainActivity;
      private ImageView m_ImageView;

      #region constructors...

      public RightTitleOperationClickListener_Menu(MainActivity mainActivity, ImageView imageView)
      {
        m_MainActivity = mainActivity;
        m_ImageView = imageView;
      }

      #endregion

      #region IOnClickListener Members

      public void OnClick(View v)
      {
        m_MainActivity.OpenOptionsMenu();
      }

      #endregion
    }

    protected class RightTitleOperationClickListener_Search : Java.Lang.Object, View.IOnClickListener
    {
      private MainActivity m_MainActivity;
      private AnalyticsWindowType m_WindowType;

      #region constructors...

      public RightTitleOperationClickListener_Search(MainActivity mainActivity)
      {
        m_MainActivity = mainActivity;
      }

      #endregion

      #region OnClick

      public void OnClick(View v)
      {
        m_MainActivity.ShowSearch(m_WindowType);
      }

      #endregion
    }

    protected class RightTitleOperationClickListener_AddNewContact : Java.Lang.Object, View.IOnClickListener
    {
      private MainActivity m_MainActivity;

      #region constructors...

      public RightTitleOperationClickListener_AddNewContact(MainActivity mainActivity)
      {
        m_MainActivity = mainActivity;
      }

      #endregion

      #region OnClick

      public void OnClick(View v)
      {
        // Starts the add-contact action with a null first argument and no analytics window.
        MoreActions.ActionAddNewContact(null, m_MainActivity, AnalyticsWindowType.NONE);
      }

      #endregion
    }

    protected class LeftTitleOperationBackClickListener : Java.Lang.Object, View.IOnClickListener
    {
      private MainActivity m_MainActivity;
      private View m_ViewToRotateBeforeClose;

      #region constructors...

      public LeftTitleOperationBackClickListener(MainActivity mainActivity, View viewToRotateBeforeClose)
      {
        m_MainActivity = mainActivity;
        m_ViewToRotateBeforeClose = viewToRotateBeforeClose;
      }

      #endregion

      #region OnClick

      /// <summary>
      /// Rotates the given view from 180 to 360 degrees over 180 ms at a constant rate, attaching
      /// an AnimatorListener that holds the activity.
      /// </summary>
      public void OnClick(View v)
      {
        ITimeInterpolator interpolator = new LinearInterpolator();
        var animations = new AnimatorSet();
        var animatorList = new List<Animator>();

        // ObjectAnimator looks up the "rotation" property by name on the view, so the string must
        // match View's rotation setter.
        animatorList.Add(ObjectAnimator.OfFloat(m_ViewToRotateBeforeClose, "rotation", 180, 360));

        // Playing a single-item list together just runs that one animator; the set supplies the
        // duration, the interpolator and the listener.
        animations.PlayTogether(animatorList);
        animations.SetDuration(180);
        animations.SetInterpolator(interpolator);
        animations.AddListener(new AnimatorListener(m_MainActivity));
        animations.Start();
      }

      #endregion
    }

    private class AnimatorListener : Java.Lang.Object, Animator.IAnimatorListener
    {
      private MainActivity m_MainActivity;

      #region constructors...

      public AnimatorListener(MainActivity mainActivity)
      {
        m_MainActivity = mainActivity;
      }
      #endregion
      #region IAnimatorListener

      public void OnAnimationStart(Animator animation)
      {
      }

      public void OnAnimationRepeat(Animator animation)
      {
      }

      public void OnAnimationEnd(Animator animation)
      {
      }

      public void OnAnimationCancel(Animator animation)
      {
      }

      #endregion
    }

    /// <summary>
    /// Implements IRunnable so it can be handed off and run later, selecting a fixed position in
    /// the list.
    /// </summary>
    protected class ObservableScrollRunnable : Java.Lang.Object, IRunnable
    {
      private ListView m_ListView;
      private int m_InitialPosition;

      #region constructors...

      public ObservableScrollRunnable(ListView listView, int initialPosition)
      {
        m_ListView = listView;
        m_InitialPosition = initialPosition;
      }

      #endregion

      #region Run

      public void Run()
      {
        // SetSelection jumps straight to the item without a smooth scroll.
        m_ListView.SetSelection(m_InitialPosition);
      }

      #endregion
    }

    #endregion

    #region Protected members

    protected MainActivity m_MainActivity;
    /// <summary>
    /// List positions that subclasses track; only the parameterless constructor gives the last
    /// position a starting value, 5.
    /// </summary>
    protected int m_FirstVisiblePosition;
    protected int m_LastVisiblePosition;
    protected bool m_IsFragmentContentAlreadyDisplayed;
    /// <summary>
    /// Created per fragment instance, so each fragment keeps its own queue of outdated contacts.
    /// </summary>
    protected OutdatedContactsInfo m_OutdatedContactsInfo = new OutdatedContactsInfo();

    #endregion
  }
}
