using System;
using SharedCommuncationObjects;

using WelvaFen.Helpers;
using Android.Graphics;
using Android.Content;
using Android.Text;
using System.Collections.Generic;
using WelvaFen.Notifications;

namespace WelvaFen
{	
    public class ContactsComparer_ByAvailability : IComparer<Contact>
    {
		int IComparer<Contact>.Compare(Contact c1, Contact c2)
		{	
			if(c1.IsInWelvaFen == false || c2.IsInWelvaFen == false)
			{
				if(c1.IsInWelvaFen == false && c2.IsInWelvaFen == true)
				{
					return  1;
				}
				if(c2.IsInWelvaFen == false && c1.IsInWelvaFen == true)
				{
					return  -1;
				}

			}else	//compare between WelvaFen
			{
				if(c1.Availability == ManualAvailabilityStateEnum.Available)
				{
					if(c2.Availability == ManualAvailabilityStateEnum.DoNotDisturb ||c2.Availability == ManualAvailabilityStateEnum.Blocked)
					{
						return  -1;
					}
				}

				if(c1.Availability ==  ManualAvailabilityStateEnum.DoNotDisturb)
				{
					if(c2.Availability ==  ManualAvailabilityStateEnum.Available)
					{
						return  1;
					}

					if(c2.Availability == ManualAvailabilityStateEnum.Blocked)
					{
						return  -1;
					}

				}

				if(c1.Availability ==  ManualAvailabilityStateEnum.Blocked)
				{
					if(c2.Availability ==  ManualAvailabilityStateEnum.Available)
					{
						return  1;
					}
					if(c2.Availability ==  ManualAvailabilityStateEnum.DoNotDisturb)
					{
						return  1;
					}

				}

			}

			//compare between names		
			//if one of the WelvaFen Contacts has a name and the other doesn't than order by name
			if(TextUtils.IsEmpty(c1.DisplayName) && !TextUtils.IsEmpty(c2.DisplayName))
			{
				return  1;
			}

			//if one of the WelvaFen Contacts has a name and the other doesn't than order by name
			if(TextUtils.IsEmpty(c2.DisplayName) && !TextUtils.IsEmpty(c1.DisplayName))
			{
				return  -1;
			}
			//if both Contacts name are empty - dont judge
			if(TextUtils.IsEmpty(c1.DisplayName) && TextUtils.IsEmpty(c2.DisplayName))
			{
				return  0;
			}

			return   c1.DisplayName.CompareTo(c2.DisplayName);
		}
    }

    public class ContactsComparer_ByWelvaFen : IComparer<Contact>
    {
		int IComparer<Contact>.Compare(Contact c1, Contact c2)
		{	
			//compare between WelvaFen			
			if(c1.IsInWelvaFen == true && c2.IsInWelvaFen == false)
			{
				return  -1;
			}
			if(c2.IsInWelvaFen == true && c1.IsInWelvaFen == false)
			{
				return  1;
			}
			
			
			//compare between names		
			//if one of the WelvaFen Contacts has a name and the other doesn't than order by name
			if(TextUtils.IsEmpty(c1.DisplayName) && !TextUtils.IsEmpty(c2.DisplayName))
			{
				return  1;
			}
			
			//if one of the WelvaFen Contacts has a name and the other doesn't than order by name
			if(TextUtils.IsEmpty(c2.DisplayName) && !TextUtils.IsEmpty(c1.DisplayName))
			{
				return  -1;
			}
			//if both Contacts name are empty - dont judge
			if(TextUtils.IsEmpty(c1.DisplayName) && TextUtils.IsEmpty(c2.DisplayName))
			{
				return  0;
			}
			
			return   c1.DisplayName.CompareTo(c2.DisplayName);
		}
    }

    public class ContactsComparer_ByName : IComparer<Contact>
    {
		int IComparer<Contact>.Compare(Contact c1, Contact c2)
		{	
			//compare between names		
			//if one of the WelvaFen Contacts has a name and the other doesn't than order by name
			if(TextUtils.IsEmpty(c1.DisplayName) && !TextUtils.IsEmpty(c2.DisplayName))
			{
				return  1;
			}
			
			//if one of the WelvaFen Contacts has a name and the other doesn't than order by name
			if(TextUtils.IsEmpty(c2.DisplayName) && !TextUtils.IsEmpty(c1.DisplayName))
			{
				return  -1;
			}

			//if both Contacts name are empty - dont judge
			if(TextUtils.IsEmpty(c1.DisplayName) && TextUtils.IsEmpty(c2.DisplayName))
			{
				return  0;
			}

			return c1.DisplayName.CompareTo(c2.DisplayName);
		}
    }

    public class ContactsComparer_ByRecentlyUpdatedStateOrAutomatic : IComparer<Contact>
    {
		int IComparer<Contact>.Compare(Contact c1, Contact c2)
		{
			//compare between WelvaFen
			if(c1.IsInWelvaFen == true &&  c2.IsInWelvaFen == true)
			{
				//compare between automatic change and manual change
				
				if(c1.LastUpdate.Ticks == 0 && c2.LastUpdate.Ticks != 0)
				{
					return 1;
				}
				
				if(c2.LastUpdate.Ticks == 0 && c1.LastUpdate.Ticks != 0)
				{
					return -1;
				}

				if(c1.LastUpdate.Ticks < c2.LastUpdate.Ticks)
				{
					return 1;
				}
				
				if(c1.LastUpdate.Ticks > c2.LastUpdate.Ticks)
				{
					return -1;
				}
				
			}else
			{			
				if(c1.IsInWelvaFen == false|| c2.IsInWelvaFen== false)
				{
					if(c1.IsInWelvaFen == false&& c2.IsInWelvaFen== true)
					{
						return  1;
					}
					
					if(c2.IsInWelvaFen == false&& c1.IsInWelvaFen== true)
					{
						return  -1;
					}
				}
			}

			//compare between names		
			//if one of the WelvaFen Contacts has a name and the other doesn't than order by name
			if(TextUtils.IsEmpty(c1.DisplayName) && !TextUtils.IsEmpty(c2.DisplayName))
			{
				return  1;
			}
			
			//if one of the WelvaFen Contacts has a name and the other doesn't than order by name
			if(TextUtils.IsEmpty(c2.DisplayName) && !TextUtils.IsEmpty(c1.DisplayName))
			{
				return  -1;
			}

			//if both Contacts name are empty - dont judge
			if(TextUtils.IsEmpty(c1.DisplayName) && TextUtils.IsEmpty(c2.DisplayName))
			{
				return  0;
			}

			return  c1.DisplayName.CompareTo(c2.DisplayName);;
		}
    }

    public class ContactsComparer_ByRecentlyUpdatedTextOrColor : IComparer<Contact>
    {
		int IComparer<Contact>.Compare(Contact c1, Contact c2)
		{
			//compare between WelvaFen
			
			if(c1.IsInWelvaFen == true &&  c2.IsInWelvaFen == true)
			{
				//compare between automatic change and manual change
				
				if(c1.LastTextOrColorUpdate.Ticks == 0 && c2.LastTextOrColorUpdate.Ticks != 0)
				{
					return 1;
				}
				
				if(c2.LastTextOrColorUpdate.Ticks == 0 && c1.LastTextOrColorUpdate.Ticks != 0)
				{
					return -1;
				}
				
				if(c1.LastTextOrColorUpdate.Ticks < c2.LastTextOrColorUpdate.Ticks)
				{
					return 1;
				}
				
				if(c1.LastTextOrColorUpdate.Ticks > c2.LastTextOrColorUpdate.Ticks)
				{
					return -1;
				}
				
			}else
			{		
				
				if(c1.IsInWelvaFen == false || c2.IsInWelvaFen== false)
			{
				if(c1.IsInWelvaFen == false && c2.IsInWelvaFen== true)
				{
					return  1;
				}
				
				if(c2.IsInWelvaFen == false && c1.IsInWelvaFen== true)
				{
					return  -1;
				}
				
			}
			}

			//compare between names		
			//if one of the WelvaFen Contacts has a name and the other doesn't than order by name
			if(TextUtils.IsEmpty(c1.DisplayName) && !TextUtils.IsEmpty(c2.DisplayName))
			{
				return  1;
			}
			
			//if one of the WelvaFen Contacts has a name and the other doesn't than order by name
			if(TextUtils.IsEmpty(c2.DisplayName) && !TextUtils.IsEmpty(c1.DisplayName))
			{
				return  -1;
			}

			//if both Contacts name are empty - dont judge
			if(TextUtils.IsEmpty(c1.DisplayName) && TextUtils.IsEmpty(c2.DisplayName))
			{
				return  0;
			}

			return  c1.DisplayName.CompareTo(c2.DisplayName);;
		}
    }

    public class ContactsComparer_ByStar : IComparer<Contact>
    {
		private int count_number_of_most_contacted_contacts;
        int IComparer<Contact>.Compare(Contact c1, Contact c2)
		{
			if(c1==null || c2==null)
			{
				return  0;
			}
			
			//order by Star
			if(c1.Starred == true && c2.Starred == false)
			{
				return  -1;
			}
			
			if(c1.Starred == false && c2.Starred == true)
			{
				return  1;
			}
			
			//order by Contacted times			
			
			if(c1.TimesContacted > c2.TimesContacted)
			{
				return  -1;
			}
			
			if(c1.TimesContacted < c2.TimesContacted)
			{
				return  1;
			}

			//order by name	
            if (TextUtils.IsEmpty(c1.DisplayName) && TextUtils.IsEmpty(c2.DisplayName))
			{
				return 0;
			}

            if(TextUtils.IsEmpty(c1.DisplayName) == true)
			{
				return 1;
			}
			
            if (TextUtils.IsEmpty(c2.DisplayName) == true)
			{
				return -1;
			}

			return c1.DisplayName.CompareTo(c2.DisplayName);;
		}
    }

    public class ContactsComparer_ByTimesContacted : IComparer<Contact>
    {		
		int IComparer<Contact>.Compare(Contact c1, Contact c2)
		{	
			// order the list by Times Contacted
			
			if(c1.TimesContacted > c2.TimesContacted)
			{
				return  -1;
			}
			
			if(c1.TimesContacted < c2.TimesContacted)
			{
				return  1;
			}
			
			//if one of the WelvaFen Contacts has a name and the other doesn't than order by name

          
            if (TextUtils.IsEmpty(c1.DisplayName) && TextUtils.IsEmpty(c2.DisplayName))
			{
				return 0;
			}
            
            if( TextUtils.IsEmpty(c1.DisplayName) == true)
			{
				return 1;

			}
			
            if (TextUtils.IsEmpty(c2.DisplayName) == true)
			{
				return -1;
			}
			return   c1.DisplayName.CompareTo(c2.DisplayName);;
		}
    }
}
