internal partial class Module1
{
    /// <summary>
    /// Returns whichever backend useLegacyApi picks, cast to the shared IFenlario pointer type. It
    /// then marks the choice as made, so any later SelectFenlarioApi call is refused. If nothing
    /// was selected first, useLegacyApi keeps whatever value it already held.
    /// </summary>
    internal static unsafe IFenlario* GetFenlario()
    {
        IFenlario* fenlario;
        if (useLegacyApi)
        {
            fenlario = (IFenlario*)GetFenlarioLegacy();
        }
        else
        {
            fenlario = (IFenlario*)GetFenlarioModern();
        }
        apiSelected = true;
        return fenlario;
    }

    /// <summary>
    /// Stores the choice only when no backend has been selected yet, which means before GetFenlario
    /// has run. Returns true when use_legacy was stored; returns false when apiSelected was already
    /// set, and use_legacy is then ignored.
    /// </summary>
    internal static bool SelectFenlarioApi(bool use_legacy)
    {
        bool canSelect = !apiSelected;
        if (canSelect)
        {
            useLegacyApi = use_legacy;
            apiSelected = true;
        }
        return canSelect;
    }

    /// <summary>
    /// Returns true when either of the two bits in the 0x0C000000 mask is set, and ignores all
    /// other bits. For example, 0x04000000 gives true and 0x01000000 gives false.
    /// </summary>
    internal static bool isLocalNetworkAccessPermissionRequest(uint requested_permissions)
    {
        return (requested_permissions & 0x0C000000u) != 0u;
    }

    /// <summary>
    /// Win32 CompareStringOrdinal with lengths of -1 reads both strings up to their terminating
    /// null, and the final 1 requests a case-insensitive ordinal compare. Only CSTR_EQUAL (2) gives
    /// true; 0 (failure) and the less-than or greater-than results all give false.
    /// </summary>
    internal static unsafe bool EqualsIgnoreCase(std.wstring* text, char* other)
    {
        return CompareStringOrdinal(WStringData(text), -1, other, -1, 1) == 2;
    }

    internal static unsafe bool EqualsIgnoreCase(std.wstring* text, std.wstring* other)
    {
        return CompareStringOrdinal(WStringData(text), -1, WStringData(other), -1, 1) == 2;
    }

    /// <summary>
    /// The legacy wrappers ignore the fenlario pointer and forward to flat exports keyed only by
    /// deviceID. This keeps their signatures the same as the modern wrappers, while the legacy
    /// object carries no state for them.
    /// </summary>
    internal static unsafe bool LegacyUninitialize(FenlarioLegacy* fenlario)
    {
        return Fenlario_Uninitialize();
    }

    internal static unsafe _ReturnCode LegacySetOffHook(FenlarioLegacy* fenlario, ushort deviceID, bool offHook)
    {
        return Fenlario_SetOffHook(deviceID, offHook);
    }

    internal static unsafe _ReturnCode LegacySetHold(FenlarioLegacy* fenlario, ushort deviceID, bool hold)
    {
        return Fenlario_SetHold(deviceID, hold);
    }

    internal static unsafe _ReturnCode LegacySetRinger(FenlarioLegacy* fenlario, ushort deviceID, bool ringer)
    {
        return Fenlario_SetRinger(deviceID, ringer);
    }

    internal static unsafe _ReturnCode LegacySetMute(FenlarioLegacy* fenlario, ushort deviceID, bool mute)
    {
        return Fenlario_SetMute(deviceID, mute);
    }

    internal static unsafe bool LegacyIsGnHidStdHidSupported(FenlarioLegacy* fenlario, ushort deviceID)
    {
        return Fenlario_IsGnHidStdHidSupported(deviceID);
    }

    internal static unsafe _ReturnCode LegacySetHidWorkingState(FenlarioLegacy* fenlario, ushort deviceID, _Fenlario_HidState state)
    {
        return Fenlario_SetHidWorkingState(deviceID, state);
    }

    /// <summary>
    /// count and deviceInfoList are passed through unchanged, so their sizing rules are set by the
    /// export.
    /// </summary>
    internal static unsafe void LegacyGetAttachedFenlarioDevices(FenlarioLegacy* fenlario, int* count, _DeviceInfo* deviceInfoList)
    {
        Fenlario_GetAttachedFenlarioDevices(count, deviceInfoList);
    }

    internal static unsafe void LegacyFreeDeviceInfo(FenlarioLegacy* fenlario, _DeviceInfo info)
    {
        Fenlario_FreeDeviceInfo(info);
    }

    internal static unsafe FenlarioModern* GetFenlarioModern()
    {
        if (fenlarioModernInstance == null)
        {
            FenlarioModern* memory = (FenlarioModern*)@new(248ul);
            bool constructed = false;
            FenlarioModern* instance;
            try
            {
                instance = memory != null ? ConstructFenlarioModern(memory) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete((void*)memory, 248ul);
                }
            }
            fenlarioModernInstance = instance;
        }
        return fenlarioModernInstance;
    }

    /// <summary>
    /// The modern setters widen deviceID to int, forward to the calls library and report Return_Ok
    /// whatever that call did. An exception thrown by the library propagates to the caller.
    /// </summary>
    internal static unsafe _ReturnCode ModernSetOffHook(FenlarioModern* fenlario, ushort deviceID, bool offHook)
    {
        FenlarioCallsLibrary.FenlarioCalls.SetOffHook((int)deviceID, offHook);
        return _ReturnCode.Return_Ok;
    }

    internal static unsafe _ReturnCode ModernSetHold(FenlarioModern* fenlario, ushort deviceID, bool hold)
    {
        FenlarioCallsLibrary.FenlarioCalls.SetHold((int)deviceID, hold);
        return _ReturnCode.Return_Ok;
    }

    internal static unsafe _ReturnCode ModernSetRinger(FenlarioModern* fenlario, ushort deviceID, bool ringer)
    {
        FenlarioCallsLibrary.FenlarioCalls.Ringing((int)deviceID, ringer);
        return _ReturnCode.Return_Ok;
    }

    internal static unsafe _ReturnCode ModernSetMute(FenlarioModern* fenlario, ushort deviceID, bool mute)
    {
        FenlarioCallsLibrary.FenlarioCalls.Mute((int)deviceID, mute);
        return _ReturnCode.Return_Ok;
    }

    /// <summary>
    /// The modern backend always reports no support, and ModernSetHidWorkingState accepts any state
    /// without acting on it.
    /// </summary>
    internal static unsafe bool ModernIsGnHidStdHidSupported(FenlarioModern* fenlario, ushort deviceID)
    {
        return false;
    }

    internal static unsafe _ReturnCode ModernSetHidWorkingState(FenlarioModern* fenlario, ushort deviceID, _Fenlario_HidState state)
    {
        return _ReturnCode.Return_Ok;
    }

    /// <summary>
    /// Converts a length given at 96 DPI to the current dpiX. For example, dpiX 144 and x 10 give
    /// 15.0; the math is done in double, so no rounding happens here.
    /// </summary>
    internal static double ScaleX(int x)
    {
        return (double)dpiX * (double)x / 96d;
    }

    /// <summary>
    /// Vertical counterpart of ScaleX. For example, dpiY 120 and y 8 give 10.0.
    /// </summary>
    internal static double ScaleY(int y)
    {
        return (double)dpiY * (double)y / 96d;
    }

    internal static unsafe bool IsPathInvalid(std.wstring* path)
    {
        return !CheckPath(path);
    }

    internal static unsafe bool IsPathValid(std.wstring* path)
    {
        return CheckPath(path);
    }

    /// <summary>
    /// Every group is checked even after an earlier one fails, so each group gets the chance to add
    /// to failedFiles. The result is true only when all three groups pass.
    /// </summary>
    internal static unsafe bool VerifyAllFiles(std.wstring_vector* failedFiles)
    {
        bool result = true;
        if (!VerifyFirstFileGroup(failedFiles))
        {
            result = false;
        }
        if (!VerifySecondFileGroup(failedFiles))
        {
            result = false;
        }
        if (!VerifyThirdFileGroup(failedFiles))
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Maps one hex digit, in either case, to a value from 0 to 15; for example, 'c' gives 12. Any
    /// other character yields 0, the same as '0', so an invalid digit can't be told apart from a
    /// zero.
    /// </summary>
    internal static byte HexDigitValue(char ch)
    {
        if (ch >= '0' && ch <= '9')
        {
            return (byte)(ch - '0');
        }
        if (ch >= 'A' && ch <= 'F')
        {
            return (byte)(ch - 'A' + 10);
        }
        if (ch >= 'a' && ch <= 'f')
        {
            return (byte)(ch - 'a' + 10);
        }
        return 0;
    }
}
