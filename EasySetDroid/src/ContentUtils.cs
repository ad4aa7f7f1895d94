/*
 * Reads phone numbers from the Android contacts provider. GetContacts scans the whole phone-data
 * table, and GetContactsAsync runs that scan on a pool thread and passes the result to a callback.
 * GetContactFromResolver turns one contact chosen in the system picker into a single number.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.Provider;
using ContactsContract = Android.Provider.ContactsContract;

namespace EasySetDroid
{
    public class ContentUtils
    {


        public static event Action<string[]> ContactsFetched;

        public static string[] GetContacts(Context applicationContext)
        {
            var phoneNumbers = new List<string>();
            using (var cursor = applicationContext.ContentResolver.Query(ContactsContract.CommonDataKinds.Phone.ContentUri, null, null, null, null))
            {
                while (cursor.MoveToNext())
                {
                    // Column "data1" of the phone table holds the number; rows keep provider order
                    // and duplicates are kept.
                    var phoneNumber = cursor.GetString(cursor.GetColumnIndex("data1"));
                    phoneNumbers.Add(phoneNumber);
                }
            }
            return phoneNumbers.ToArray();
        }

        public static void GetContactsAsync(Context context, Action<string[]> callBack)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(state => { 
            
            var contacts = GetContacts(context);
            // The callback runs on the pool thread, so UI work inside it must be marshalled back
            // by the caller.
            callBack?.Invoke(contacts);
                
            });
        }





        public static string GetContactFromResolver(Activity ctx, Intent data)
        {

            // Stays empty when no row is found or the contact has no phone; the caller treats an
            // empty result as nothing picked.
            var phoneNumber = "";

            Android.Net.Uri uri = data.Data;

            ICursor cursor = ctx.ManagedQuery(uri, null, null, null, null);
            if (cursor.MoveToFirst())
            {
                string contactId = cursor.GetString(cursor.GetColumnIndexOrThrow("_id"));
                var hasPhone= cursor.GetString(cursor.GetColumnIndex("has_phone_number"));
                if (hasPhone.Equals("1"))
                {
                    var phones = ctx.ContentResolver.Query(ContactsContract.CommonDataKinds.Phone.ContentUri, null,
                                                            ContactsContract.CommonDataKinds.Phone.InterfaceConsts.ContactId + " = ?", new[] { contactId }, null);
                    // Only the first phone row is read when a contact has several numbers.
                    phones.MoveToFirst();

                    phoneNumber = phones.GetString(phones.GetColumnIndex("data1"));
                    phones.Close();
                }
            }

            return phoneNumber;
          
        }

    }
}
