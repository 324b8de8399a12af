/*
 * Holds the configured ad units and answers, for this device (phone or tablet), which unit serves
 * a tag. In test mode a tag is answered by the test list's unit of the same kind; without a custom
 * test list the configured units serve as their own test units.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Services.Advertising
{
    public class AdUnitIDStore
    {
        /// <summary>
        /// Screens of at least this diagonal, in inches, count as tablets.
        /// </summary>
        private const float TABLET_MIN_INCHES = 7f;

        private readonly List<AdUnitInfo> _adUnitIds;
        private List<AdUnitInfo> _testModeIdList;
        private Boolean _testMode;
        private readonly AdDeviceType _deviceType;

        public AdUnitIDStore(List<AdUnitInfo> adUnitIds, Boolean testMode)
        {
            _adUnitIds = adUnitIds ?? new List<AdUnitInfo>();
            _testMode = testMode;
            _deviceType = DetectDeviceType();
            RestoreTestModeIdList();
        }

        private List<AdUnitInfo> ActiveList
        {
            get { return _testMode ? _testModeIdList : _adUnitIds; }
        }

        public String[] GetAllAdUnitIds(AdType adType)
        {
            List<String> ids = new List<String>();
            foreach (AdUnitInfo info in ActiveList)
            {
                if (info.adType == adType && info.deviceType == _deviceType && !ids.Contains(info.adUnitId))
                {
                    ids.Add(info.adUnitId);
                }
            }
            return ids.ToArray();
        }

        /// <summary>
        /// Finds the unit serving a tag. In test mode testIdFound tells that the tag is known even
        /// when the test list has no unit of its kind (and null is returned on purpose).
        /// </summary>
        public AdUnitInfo GetAdUnitInfo(String infoId, ref Boolean testIdFound)
        {
            AdUnitInfo info = _adUnitIds.Find(i => i.infoId == infoId && i.deviceType == _deviceType);
            if (!_testMode)
            {
                return info;
            }

            AdUnitInfo testInfo = _testModeIdList.Find(i => i.infoId == infoId && i.deviceType == _deviceType);
            if (testInfo != null || info == null)
            {
                return testInfo;
            }
            testIdFound = true;
            return _testModeIdList.Find(i => i.adType == info.adType && i.deviceType == _deviceType);
        }

        public AdUnitInfo GetAdUnitInfoByAdUnitId(String adUnitId)
        {
            return ActiveList.Find(i => i.adUnitId == adUnitId && i.deviceType == _deviceType)
                ?? ActiveList.Find(i => i.adUnitId == adUnitId);
        }

        public void SetCustomTestModeIdList(List<AdUnitInfo> testModeIdList)
        {
            _testModeIdList = testModeIdList;
        }

        public void RestoreTestModeIdList()
        {
            _testModeIdList = _adUnitIds;
        }

        public Boolean GetTestMode()
        {
            return _testMode;
        }

        public void SetTestMode(Boolean testMode)
        {
            _testMode = testMode;
        }

        private static AdDeviceType DetectDeviceType()
        {
            if (Screen.dpi <= 0)
            {
                return AdDeviceType.MOBILE;
            }
            double inches = Math.Sqrt((double)Screen.width * Screen.width + (double)Screen.height * Screen.height) / Screen.dpi;
            return inches >= TABLET_MIN_INCHES ? AdDeviceType.TABLET : AdDeviceType.MOBILE;
        }
    }
}
