/*
 * Edits a device's Userclip entries, each a phone number with a name and flags at a position. An
 * entry counts as empty when its PhoneNumber is null, empty or "0", and ActiveClips, GetFirstEmpty
 * and GetValueStr all use that test. Setters compare first; number setters also filter the input
 * through RegionHelper and set Enabled from the result, and UpdateClip then marks the clip changed
 * and passes it to the manager.
 */
using System.Collections.Generic;
using System.Linq;
using I18NPortable;

namespace DeviceStorage
{
    public class UserClipsViewModel
    {
        public List<Userclip> ClipList { get; private set; }
        /// <summary>
        /// Rebuilt on every read, using the same emptiness test as GetFirstEmpty, inverted.
        /// </summary>
        public List<Userclip> ActiveClips { get { return this.ClipList.Where(x => (!string.IsNullOrEmpty(x.PhoneNumber)) && (x.PhoneNumber != "0")).ToList(); } }

        ClipsManager manager;

        public UserClipsViewModel(ClipsManager manager, int deviceId) {
            this.manager = manager;
            this.ClipList = manager.GetAll(deviceId).ToList();
        }

        public bool IsNameSet(Userclip clip)
        {
            return (!string.IsNullOrEmpty(clip.Name));
        }

        private void UpdateClip(Userclip clip)
        {
            clip.Changed = true;
            this.manager.Update(clip);
        }

        private Userclip GetClip(int position)
        {
            return this.ClipList.Find(x => x.Position.Equals(position));
        }

        public Userclip GetFirstEmpty()
        {
            return this.ClipList.FirstOrDefault(x => string.IsNullOrEmpty(x.PhoneNumber) || (x.PhoneNumber == "0"));
        }

        public string GetUserStr(Userclip clip)
        {
            if (string.IsNullOrEmpty(clip.Name))
            {
                return "NotSet".Translate();
            }
            return clip.Name;
        }

        public string GetValueStr(Userclip clip)
        {
            if ((!string.IsNullOrEmpty(clip.PhoneNumber) && clip.PhoneNumber != "0"))
            {
                return clip.PhoneNumber;
            }
            return "NotSet".Translate();
        }

        /// <summary>
        /// The comparison uses the raw input, and the filtering happens after it. Enabled follows
        /// the filtered length, so input the filter reduces to nothing disables the clip.
        /// </summary>
        public void SetClipValue(Userclip clip, string value)
        {
            if (clip.PhoneNumber != value)
            {
                value = RegionHelper.FilterPhoneNumberString(value);
                clip.PhoneNumber = value;
                clip.Enabled = value.Length > 0;
                this.UpdateClip(clip);
            }
        }

        /// <summary>
        /// position must match a clip in ClipList, because the found clip is used directly.
        /// </summary>
        public void SetClipValue(int position, string value)
        {
            Userclip clip = this.GetClip(position);
            if (clip.PhoneNumber != value)
            {
                value = RegionHelper.FilterPhoneNumberString(value);
                clip.PhoneNumber = value;
                clip.Enabled = value.Length > 0;
                this.UpdateClip(clip);
            }
        }

        public void SetClipUsername(Userclip clip, string value)
        {
            if (clip.Name != value)
            {
                clip.Name = value;
                this.UpdateClip(clip);
            }
        }

        public void SetClipUsername(int position, string value)
        {
            Userclip clip = this.GetClip(position);
            if (clip.Name != value)
            {
                clip.Name = value;
                this.UpdateClip(clip);
            }
        }

        public void SetNotifValue(Userclip clip, bool value)
        {
            if (clip.Notify != value)
            {
                clip.Notify = value;
                this.UpdateClip(clip);
            }
        }

        public void SetSmsPermissionValue(Userclip clip, bool value)
        {
            if (clip.SmsPermission != value)
            {
                clip.SmsPermission = value;
                this.UpdateClip(clip);
            }
        }

        /// <summary>
        /// An unknown position gives null here and in GetClipNamePos.
        /// </summary>
        public string GetClipValuePos(int position)
        {
            return this.ClipList.Where(x => x.Position.Equals(position)).Select(y => y.PhoneNumber).FirstOrDefault();
        }

        public string GetClipNamePos(int position)
        {
            return this.ClipList.Where(x => x.Position.Equals(position)).Select(y => y.Name).FirstOrDefault();
        }

        /// <summary>
        /// index counts within ClipList, not Position. Only null or empty shows NotSet, so a stored
        /// "0" is returned as-is, unlike GetValueStr.
        /// </summary>
        public string GetClipValue(int index)
        {
            string value = this.ClipList[index].PhoneNumber;
            if (!string.IsNullOrEmpty(value))
            {
                return value;
            }
            return "NotSet".Translate();
        }

        public string GetClipName(int index)
        {
            return this.ClipList[index].Name;
        }

        public void ResetCode(Userclip clip)
        {
            clip.PhoneNumber = "";
            clip.Name = "";
            clip.Notify = false;
            clip.SmsPermission = false;
            clip.Outputs = "1";
            clip.Enabled = false;
            this.UpdateClip(clip);
        }

        /// <summary>
        /// Sets number and name to null where ResetCode uses empty strings; both pass the emptiness
        /// test, so GetFirstEmpty can return these clips.
        /// </summary>
        public void ResetToDefault()
        {
            foreach (var clip in this.ClipList)
            {
                clip.PhoneNumber = null;
                clip.Name = null;
                clip.Enabled = false;
                this.UpdateClip(clip);
            }
        }
    }
}
