using System;
using UnityEngine;
using SGCore.Util;
using SGCore.Kinematics;

/// <summary>
/// Handles storing and loading calibrations on each sensor module
/// </summary>
public class SC_LegacyCalibration : MonoBehaviour
{
    public SG.SG_CalibrationVoid calLogic;

    /// <summary>
    /// Stores both the left and right on-disk profiles after every completed calibration.
    /// </summary>
    private void CalibrationComplete()
    {
        SGCore.Util.OnDiskCalibration leftProfile = SGCore.Util.OnDiskCalibration.LeftHandProfile;
        StoreAsLegacyCalibration(leftProfile);
        SGCore.Util.OnDiskCalibration rightProfile = SGCore.Util.OnDiskCalibration.RightHandProfile;
        StoreAsLegacyCalibration(rightProfile);
        Debug.Log("Storing profiles as legacy values...");
    }

    public static void StoreAsLegacyCalibration(SGCore.Util.OnDiskCalibration profile)
    {
        if (profile == null)
        {
            return;
        }

        // Only Nova and ZenroZa_DK1 profiles produce a legacy profile. Any other device type
        // returns without storing anything.
        if (profile.Device != SGCore.DeviceType.SG_HapticGlove_Nova && profile.Device != SGCore.DeviceType.ZenroZa_DK1)
        {
            return;
        }

        // Starts from defaults. A ZenroZa_DK1 profile, or a Nova profile that fails to
        // deserialize, is stored with these default values.
        SGCore.Legacy.HandProfile legacyProfile = SGCore.Legacy.HandProfile.Default(profile.RightHanded);

        //copy value sof the "new" profile into the "old" profile.
        if (profile.Device == SGCore.DeviceType.SG_HapticGlove_Nova)
        {
            SensorNormalization nov;
            if (SensorNormalization.Deserialize(profile.SerializedProfile, out nov))
            {
                // remember: Order = Index, MRP, PIP, DIP
                Vect3D[] minVals = new Vect3D[5];
                Vect3D[] maxVals = new Vect3D[5];
                for (int i = 0; i < 5; i++)
                {
                    // Entries 0 to 3 read sensors 1 to 4, and entry 4 reads sensor 4 again.
                    int v = (i == 4 ? i : i + 1); //last sensor in "old" calibration is the Index PIP sensor (if that makes any sense); "new" SensorNormalization.GetMinValue(0) returns the Index Aux Sensor value.
                    // Only y carries the sensor value. The fixed x and z extremes are 0 and 1, and
                    // entry 0 overrides its z with sensor 0.
                    minVals[i] = new Vect3D(0, nov.GetMinValue(v), 0);
                    maxVals[i] = new Vect3D(1, nov.GetMaxValue(v), 1);
                    if (i == 0)
                    {
                        minVals[i].z = nov.GetMinValue(0); //and we get to abuse the z-value as the index Aux sensor value.
                        maxVals[i].z = nov.GetMaxValue(0);
                    }
                }

                SGCore.Legacy.Nova_Calibration.ApplyInterpolationValues_DefaultCalibration(minVals, maxVals, ref legacyProfile.novaProfile);
            }
        }


        // Finally, store that profile!
        if (SGCore.Legacy.HandProfile.StoreProfile(legacyProfile))
        {
            Debug.Log("Stored Legacy Profiles for " + profile.Device);
        }
        else
        {
            Debug.LogError("Could not store Legacy Profiles for " + profile.Device);
        }
    }


    private void OnEnable()
    {
        this.calLogic.CalibrationCompleted.AddListener(CalibrationComplete);
    }

    private void OnDisable()
    {
        this.calLogic.CalibrationCompleted.RemoveListener(CalibrationComplete);
    }
}
