/*
 * Stores the intercom button settings of each device in a SQLite table and maps them to and from
 * the server's JSON form. IsDataChanged reports the Changed flag on the rows, and ResetAllChanged
 * clears it for a whole device. GetJsonObjList returns every button of the device, whether flagged
 * or not. UpdateIntercomButtons writes the rows built from server JSON in one batch.
 */
using System.Collections.Generic;
using System.Linq;
using ServerConector;
using SQLite;

namespace DeviceStorage
{
    public class ButtonManager : IDbManager
    {
        /// <summary>
        /// The entity names its device column DeviceID, while the JSON uses DeviceId, and both
        /// mappings convert between the two.
        /// </summary>
        private readonly IRepository<IntercomButton> repository;


        public IEnumerable<IntercomButton> GetAll(int deviceId)
        {
            // Kept as a list so that ResetAllChanged can edit the instances and write the same
            // ones back.
            return new List<IntercomButton>(repository.Get<IntercomButton>(c => c.DeviceID.Equals(deviceId)));
        }

        public bool IsDataChanged(int deviceId)
        {
            // Returns true as soon as one flagged button of the device is found.
            return repository.Get<IntercomButton>(x => x.DeviceID.Equals(deviceId) && x.Changed).FirstOrDefault() != null;
        }

        public void ResetAllChanged(int deviceId)
        {
            var buttons = GetAll(deviceId);
            foreach (var button in buttons)
            {
                button.Changed = false;
            }
            // Every button of the device is written back, so all of them end with Changed false.
            repository.InsertOrReplaceAll(buttons);
        }

        public ButtonManager(SQLiteConnection conn)
        {
            // The table is created first, so queries on a new database find it.
            conn.CreateTable<IntercomButton>();
            repository = new Repository<IntercomButton>(conn);
        }

        public IntercomButton GetParameter(int position, int deviceId)
        {
            // Looks the button up by its Position within the device rather than by Id.
            return repository.Get(x => x.Position.Equals(position) && x.DeviceID.Equals(deviceId));
        }

        public void Update(IntercomButton parameter)
        {
            // The row is stored as passed, Changed flag included.
            repository.InsertOrReplace(parameter);
        }

        public void UpdateIntercomButtons(IEnumerable<IntercomButtonJson> buttonsJson)
        {
            var intercomButtons = new List<IntercomButton>();
            foreach (var buttonJson in buttonsJson)
            {
                // Changed is not set from the JSON. The five name and number pairs, the call
                // delay, the extension fields and the work-time window are copied field for field.
                var intercomButton = new IntercomButton
                {
                    Id = buttonJson.Id,
                    DeviceID = buttonJson.DeviceId,
                    Position = buttonJson.Position,
                    UserName1 = buttonJson.UserName1,
                    UserName2 = buttonJson.UserName2,
                    UserName3 = buttonJson.UserName3,
                    UserName4 = buttonJson.UserName4,
                    UserName5 = buttonJson.UserName5,
                    PhoneNumber1 = buttonJson.PhoneNumber1,
                    PhoneNumber2 = buttonJson.PhoneNumber2,
                    PhoneNumber3 = buttonJson.PhoneNumber3,
                    PhoneNumber4 = buttonJson.PhoneNumber4,
                    PhoneNumber5 = buttonJson.PhoneNumber5,
                    DelayBetweenCalls = buttonJson.DelayBetweenCalls,
                    ExtensionNo = buttonJson.ExtensionNo,
                    ExtensionNoDelay = buttonJson.ExtensionNoDelay,
                    WorkTimeStart = buttonJson.WorkTimeStart,
                    WorkTimeEnd = buttonJson.WorkTimeEnd,
                };
                intercomButtons.Add(intercomButton);
            }
            repository.InsertOrReplaceAll(intercomButtons);
        }
        public IEnumerable<JsonData> GetJsonObjList(int deviceId)
        {
            var jsonButtons = new List<JsonData>();
            // There is no Changed filter here, so the list holds every button of the device, even
            // after ResetAllChanged.
            foreach (var button in repository.Get<IntercomButton>(x => x.DeviceID.Equals(deviceId)))
            {
                // Mirrors the mapping in UpdateIntercomButtons, so a new field must be added to
                // both.
                var buttonJson = new IntercomButtonJson
                {
                    Id = button.Id,
                    DeviceId = button.DeviceID,
                    Position = button.Position,
                    UserName1 = button.UserName1,
                    UserName2 = button.UserName2,
                    UserName3 = button.UserName3,
                    UserName4 = button.UserName4,
                    UserName5 = button.UserName5,
                    PhoneNumber1 = button.PhoneNumber1,
                    PhoneNumber2 = button.PhoneNumber2,
                    PhoneNumber3 = button.PhoneNumber3,
                    PhoneNumber4 = button.PhoneNumber4,
                    PhoneNumber5 = button.PhoneNumber5,
                    DelayBetweenCalls = button.DelayBetweenCalls,
                    ExtensionNo = button.ExtensionNo,
                    ExtensionNoDelay = button.ExtensionNoDelay, 
                    WorkTimeStart = button.WorkTimeStart, 
                    WorkTimeEnd = button.WorkTimeEnd,
                };
                jsonButtons.Add(buttonJson);
            }
            return jsonButtons;
        }
    }
}
