using System.Collections.Generic;
using System.Linq;
using ServerConector;
using SQLite;

namespace DeviceStorage
{
    public class ButtonManager : IDbManager
    {
        private readonly IRepository<IntercomButton> repository;


        public IEnumerable<IntercomButton> GetAll(int deviceId)
        {
            return new List<IntercomButton>(repository.Get<IntercomButton>(c => c.DeviceID.Equals(deviceId)));
        }

        public bool IsDataChanged(int deviceId)
        {
            return repository.Get<IntercomButton>(x => x.DeviceID.Equals(deviceId) && x.Changed).FirstOrDefault() != null;
        }

        public void ResetAllChanged(int deviceId)
        {
            var admins = GetAll(deviceId);
            foreach (var admin in admins)
            {
                admin.Changed = false;
            }
            repository.InsertOrReplaceAll(admins);
        }

        public ButtonManager(SQLiteConnection conn)
        {
            conn.CreateTable<IntercomButton>();
            repository = new Repository<IntercomButton>(conn);
        }

        public IntercomButton GetParameter(int position, int deviceId)
        {
            return repository.Get(x => x.Position.Equals(position) && x.DeviceID.Equals(deviceId));
        }

        public void Update(IntercomButton parameter)
        {
            repository.InsertOrReplace(parameter);
        }

        public void UpdateIntercomButtons(IEnumerable<IntercomButtonJson> buttonsJson)
        {
            var intercomButtons = new List<IntercomButton>();
            foreach (var buttonJson in buttonsJson)
            {
                var intercomButton = new IntercomButton
                {
                    Id = buttonJson.Id,
                    DeviceID = buttonJson.DeviceId,
                    Position = buttonJson.Position
,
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
            foreach (var x in repository.Get<IntercomButton>(x => x.DeviceID.Equals(deviceId)))
            {
                var buttonJson = new IntercomButtonJson
                {
                    Id = x.Id,
                    DeviceId = x.DeviceID,
                    Position = x.Position,
                    UserName1 = x.UserName1,
                    UserName2 = x.UserName2,
                    UserName3 = x.UserName3,
                    UserName4 = x.UserName4,
                    UserName5 = x.UserName5,
                    PhoneNumber1 = x.PhoneNumber1,
                    PhoneNumber2 = x.PhoneNumber2,
                    PhoneNumber3 = x.PhoneNumber3,
                    PhoneNumber4 = x.PhoneNumber4,
                    PhoneNumber5 = x.PhoneNumber5,
                    DelayBetweenCalls = x.DelayBetweenCalls,
                    ExtensionNo = x.ExtensionNo,
                    ExtensionNoDelay = x.ExtensionNoDelay, 
                    WorkTimeStart = x.WorkTimeStart, 
                    WorkTimeEnd = x.WorkTimeEnd,
                };
                jsonButtons.Add(buttonJson);
            }
            return jsonButtons;
        }
    }
}
