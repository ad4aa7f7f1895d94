/*
 * Wraps the intercom groups of one device, loaded once through IntercomGroupManager.GetAll, and
 * reads or edits each group by its Position. Getters return the field of the first group at that
 * position, or the type's default when no group matches. Setters write only when the value
 * differs: they mark the group Changed and pass it straight to manager.Update, so the in-memory
 * list and the store stay in step.
 */
using System.Collections.Generic;
using System.Linq;

namespace DeviceStorage
{
	public class IntercomGroupModel
	{
		private List<IntercomGroup> groups;
		private IntercomGroupManager manager;

		public List<IntercomGroup> Groups
		{
			get {
				return groups;
			}
		}

		public string[] OutputOptions {
			get {
				// The option labels come from ParamsConstants, and stored Output values index into
				// them starting from 1.
				return ParamsConstants.GetOutputOptions (2, false);
			}
		}

		public IntercomGroupModel (IntercomGroupManager manager, int deviceId)
		{
			this.manager = manager;
			// ToList takes a snapshot, so groups written to the store later by other code are not
			// seen by this model.
			groups = manager.GetAll (deviceId).ToList ();
		}


		public int GetGroupAppartment (int position) {
			return groups.Where (x => x.Position.Equals (position)).Select (y => y.Appartment)
				.FirstOrDefault ();
		}

		public string GetGroupPhone1 (int position) {
			return groups.Where (x => x.Position.Equals (position)).Select (y => y.Phone1)
				.FirstOrDefault ();
		}

		public string GetGroupPhone2 (int position) {
			return groups.Where (x => x.Position.Equals (position)).Select (y => y.Phone2)
				.FirstOrDefault ();
		}

		public string GetGroupPhone3 (int position) {
			return groups.Where (x => x.Position.Equals (position)).Select (y => y.Phone3)
				.FirstOrDefault ();
		}
		public string GetGroupName (int position) {
			return groups.Where (x => x.Position.Equals (position)).Select (y => y.Name)
				.FirstOrDefault ();
		}

		public int GetOutput (int position) {
			// Output is stored 1-based, and subtracting one gives a 0-based index; stored value 1
			// becomes 0, and a position with no group becomes -1.
			return groups.Where (x => x.Position.Equals (position)).Select (y => y.Output)
				.FirstOrDefault () - 1;
		}

		public string GetOutputStr (int position) {
			int outputId = groups.Where (x => x.Position.Equals (position)).Select (y => y.Output)
				.FirstOrDefault ();
			// A stored Output of 1 maps to OutputOptions[0], and 2 maps to OutputOptions[1].
			return OutputOptions [outputId - 1];
		}

		public int GetDelay (int position) {
			return groups.Where (x => x.Position.Equals (position)).Select (y => y.Delay)
				.FirstOrDefault ();
		}

		public void SetGroupAppartment (int position, int value) {
			var item = GetGroup (position);
			// Comparing first avoids flagging an unchanged group as Changed and writing it back to
			// the store.
			if (item.Appartment != value) {
				item.Appartment = value;
				UpdateGroup (item);
			}
		}

		public void SetGroupPhone1 (int position, string value) {
			var item = GetGroup (position);
			if (item.Phone1 != value) {
				item.Phone1 = value;
				UpdateGroup (item);
			}
		}

		public void SetGroupPhone2 (int position, string value) {
			var item = GetGroup (position);
			if (item.Phone2 != value) {
				item.Phone2 = value;
				UpdateGroup (item);
			}
		}

		public void SetGroupPhone3 (int position, string value) {
			var item = GetGroup (position);
			if (item.Phone3 != value) {
				item.Phone3 = value;
				UpdateGroup (item);
			}
		}

		public void SetGroupName (int position, string value) {
			var item = GetGroup (position);
			if (item.Name != value) {
				item.Name = value;
				UpdateGroup (item);
			}
		}

		public void SetGroupOutput (int position, int value) {
			var item = GetGroup (position);
			if (item.Output != value) {
				item.Output = value;
				UpdateGroup (item);
			}
		}

		public void SetGroupDelay (int position, int value) {
			var item = GetGroup (position);
			if (item.Delay != value) {
				item.Delay = value;
				UpdateGroup (item);
			}
		}

		private IntercomGroup GetGroup (int position) {
			return groups.Find (x => x.Position.Equals (position));
		}

		private void UpdateGroup (IntercomGroup group) {
			// Changed is set before manager.Update so that the persisted row carries the flag.
			group.Changed = true;
			manager.Update (group);
		}
	}
}
