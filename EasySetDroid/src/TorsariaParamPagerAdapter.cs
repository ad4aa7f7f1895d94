/*
 * Supplies the tabbed pages for editing one stored parameter, such as a PIN code, video PIN, clip
 * or video code. The base constructor stores the device, type and parameter ids and then calls the
 * abstract CreateFragments with the extra constructor arguments. Each subclass uses that call to
 * load its code into a static _code property and to fill _fragmentObjs with titled fragments. The
 * fragments read that static property instead of holding a reference to the adapter. Count,
 * GetItem and page titles all come from _fragmentObjs.
 */
using System;
using System.Collections.Generic;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Java.Lang;
using Fragment = Android.Support.V4.App.Fragment;
using String = System.String;
using I18NPortable;

namespace EasySetDroid
{
	public abstract class TorsariaParamPagerAdapter : FragmentStatePagerAdapter
	{
		/// <summary>
		/// Pairs a page fragment with the tab title that GetPageTitleFormatted returns for the same
		/// position.
		/// </summary>
		protected class FragmentWrapper
		{
			public Fragment Fragment { get; private set; }
			public string Title { get; private set; }

			public FragmentWrapper(Fragment fragment, string title)
			{
				Fragment = fragment;
				Title = title;
			}
		}

		protected readonly int _deviceId;
		protected readonly int _type;
		protected readonly int _id;

		/// <summary>
		/// Called from the base constructor before any derived constructor body runs, so derived
		/// state it needs has to be set inside this method from args.
		/// </summary>
		protected abstract void CreateFragments(params object[] args);

		/// <summary>
		/// Field initializer runs before the constructor body, so the list exists when
		/// CreateFragments adds to it.
		/// </summary>
		protected List<FragmentWrapper> _fragmentObjs = new List<FragmentWrapper>();

		protected TorsariaParamPagerAdapter(
			Android.Support.V4.App.FragmentManager manager, int deviceId, int parameterType, int parameterId,
			params object[] args)
			: base(manager)
		{
			_deviceId = deviceId;
			_type = parameterType;
			_id = parameterId;

			// The ids are assigned first because each CreateFragments override reads _id and
			// _deviceId.
			CreateFragments(args);
		}

		public override int Count
		{
			get { return _fragmentObjs.Count; }
		}

		/// <summary>
		/// The position has to lie in 0..Count-1; the List indexer throws
		/// ArgumentOutOfRangeException outside that range.
		/// </summary>
		public override Fragment GetItem(int position)
		{
			return _fragmentObjs[position].Fragment;
		}

		public override ICharSequence GetPageTitleFormatted(int position)
		{
			// The title is wrapped in a Java string because the Android API expects an
			// ICharSequence.
			return new Java.Lang.String(_fragmentObjs[position].Title);
		}

		/// <summary>
		/// Only the first page is asked to discard its changes, and only when it implements
		/// IValidationFragment.
		/// </summary>
		public void DiscardChanges()
		{
			var fragment = _fragmentObjs[0].Fragment as IValidationFragment;
			if (fragment != null)
			{
				fragment.DiscardChanges();
			}
		}
	}

	public class TorsariaSPinCodePagerAdapter : TorsariaParamPagerAdapter
	{
		bool _hideOutput;
		bool _isSingleOutput;
		bool _hideConfigOptions;
		bool _extendedCodes;
		bool _showHotelAccess;

		/// <summary>
		/// Static, so it holds the code loaded by the most recently constructed adapter of this
		/// type.
		/// </summary>
		public static DeviceStorage.TemporaryPinCode _code
		{
			get;
			private set;
		}

		/// <summary>
		/// The five flags are passed on as params args in this order, and CreateFragments reads
		/// them back by index 0..4.
		/// </summary>
		public TorsariaSPinCodePagerAdapter(
			Android.Support.V4.App.FragmentManager manager, int deviceId, int parameterType, int parameterId,
			bool hideOutput, bool isSingleOutput, bool hideConfigOptions, bool extendedCodes, bool showHotelAccess)
			: base(
				manager, deviceId, parameterType, parameterId,
				hideOutput, isSingleOutput, hideConfigOptions, extendedCodes, showHotelAccess)
		{
		}

		protected override void CreateFragments(params object[] args)
		{
			_hideOutput = (bool)args[0];
			_isSingleOutput = (bool)args[1];
			_hideConfigOptions = (bool)args[2];
			_extendedCodes = (bool)args[3];
			_showHotelAccess = (bool)args[4];
			_code = EasySetApp.Current.TempPinCodeManager.GetCode(_id);

			_fragmentObjs.Add(new FragmentWrapper(TorsariaSPinDialogFragment.NewInstance(
				_deviceId, _id, _extendedCodes, _hideConfigOptions, _showHotelAccess
			), "Code".Translate()));

			// With hideOutput set, the adapter has a single Code page and Count is 1.
			if (!_hideOutput)
			{
				_fragmentObjs.Add(new FragmentWrapper(TorsariaSpinOutputLinksFragment.NewInstance(
					_deviceId, _id, _isSingleOutput
				), "Outputs".Translate()));
			}
		}
	}

	public class TorsariaVPinCodePagerAdapter : TorsariaParamPagerAdapter
	{
		bool _hideOutput;
		bool _hideConfigOptions;
		bool _extendedCodes;

		public static DeviceStorage.VideoPinCode _code
		{
			get;
			private set;
		}

		/// <summary>
		/// The flags reach CreateFragments as args[0..2] in the order hideOutput,
		/// hideConfigOptions, extendedCodes.
		/// </summary>
		public TorsariaVPinCodePagerAdapter(
			Android.Support.V4.App.FragmentManager manager, int deviceId, int parameterType, int parameterId,
			bool hideOutput, bool hideConfigOptions, bool extendedCodes)
			: base(
				manager, deviceId, parameterType, parameterId,
				hideOutput, hideConfigOptions, extendedCodes)
		{
		}

		protected override void CreateFragments(params object[] args)
		{
			_hideOutput = (bool)args[0];
			_hideConfigOptions = (bool)args[1];
			_extendedCodes = (bool)args[2];
			// Stored before the pages are created, so VideoPinDialogFragment can read it when it
			// starts.
			_code = EasySetApp.Current.VideoPinCodeManager.GetCode(_id);

			_fragmentObjs.Add(new FragmentWrapper(VideoPinDialogFragment.NewInstance(
				_deviceId, _id, _extendedCodes, _hideConfigOptions
			), "Code".Translate()));

			if (!_hideOutput)
			{
				_fragmentObjs.Add(new FragmentWrapper(TorsariaVpinOutputLinksFragment.NewInstance(
					_deviceId, _id
				), "Outputs".Translate()));
			}
		}
	}
	
	public class TorsariaPinCodePagerAdapter : TorsariaParamPagerAdapter
	{
		public static DeviceStorage.PinCode _code
		{
			get;
			private set;
		}

		public TorsariaPinCodePagerAdapter(
			Android.Support.V4.App.FragmentManager manager, int deviceId, int parameterType, int parameterId, int[] range)
			: base(
				manager, deviceId, parameterType, parameterId, range)
		{
		}

		protected override void CreateFragments(params object[] args)
		{
			// An int[] cannot convert to object[], so range arrives as the single element args[0]
			// and is cast back here.
			var range = (int[])args[0];
			_code = EasySetApp.Current.PinCodeManager.GetCode(_id);

			_fragmentObjs.Add(new FragmentWrapper(TorsariaPinCodeDialogFragment.NewInstance(
				_deviceId, _id, range
			), "Code".Translate()));

			// Unlike the S-PIN and video PIN adapters, this one adds its Outputs page
			// unconditionally.
			_fragmentObjs.Add(new FragmentWrapper(TorsariaPinOutputLinksFragment.NewInstance(
				_deviceId, _id
			), "Outputs".Translate()));
		}
	}

	public class TorsariaClipPagerAdapter : TorsariaParamPagerAdapter
	{
		public static DeviceStorage.Userclip _code
		{
			get;
			private set;
		}

		public TorsariaClipPagerAdapter(
			Android.Support.V4.App.FragmentManager manager, int deviceId, int parameterType, int parameterId)
			: base(
				manager, deviceId, parameterType, parameterId
			)
		{
		}

		protected override void CreateFragments(params object[] args)
		{
			_code = EasySetApp.Current.ClipsManager.GetClip(_id);

			// This tab title is a literal and is not passed through Translate like the other
			// titles.
			_fragmentObjs.Add(new FragmentWrapper(TorsariaClipDialogFragment.NewInstance(
				_deviceId, _id
			), "CID #"));

			_fragmentObjs.Add(new FragmentWrapper(TorsariaClipOutputLinksFragment.NewInstance(
				_deviceId, _id
			), "Outputs".Translate()));
		}
	}

	public class VideoCodePagerAdapter : TorsariaParamPagerAdapter
	{
		public static DeviceStorage.VideoPinCode _code
		{
			get;
			private set;
		}

		public VideoCodePagerAdapter(
			Android.Support.V4.App.FragmentManager manager, int deviceId, int parameterType, int parameterId)
			: base(
				manager, deviceId, parameterType, parameterId
			)
		{
		}

		protected override void CreateFragments(params object[] args)
		{
			_code = EasySetApp.Current.VideoPinCodeManager.GetCode(_id);

			// extendedCodes and hideConfigOptions are both false, so the editor shows the
			// non-extended settings; this adapter has no Outputs page.
			_fragmentObjs.Add(new FragmentWrapper(VideoPinDialogFragment.NewInstance(
				_deviceId, _id, false, false
			), "Code".Translate()));
		}
	}
}
