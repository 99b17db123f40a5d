/*
 * Gives a Chromium Embedded Framework host its default handler callbacks, along with helpers for
 * pointer slots, GC handles and ATL-style error handling. Every handler callback that takes a
 * browser argument reads the first 8 bytes of that argument. If they are non-zero, it makes the
 * same fet call that ReleaseBrowser makes, and then returns a fixed answer or nothing. Most
 * wrapper types here are one 8-byte slot holding a native pointer. Constructors zero the slot, Get
 * methods return it cast to the real type, and Release methods pass it to a per-type function only
 * when it is non-zero. A second group wraps GCHandle values stored in such slots, and a third maps
 * CRT and Win32 error codes to HRESULTs and AtlThrow.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;

internal partial class Module1
{
    /// <summary>
    /// Placement form of delete; it does nothing because placement-constructed storage is owned by
    /// whoever supplied place. It is distinct from the two-argument delete(ptr, 16ul) used by ezo
    /// and ezp.
    /// </summary>
    internal unsafe static void delete(void* pointer, void* place, g.__clr_placement_new_t tag)
    {
    }

    /// <summary>
    /// Copies _SourceSize bytes with overlap allowed after checking the arguments, and returns 0 on
    /// success or the error code it also writes to errno.
    /// </summary>
    internal unsafe static int memmove_s(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize)
    {
        // A zero-length copy succeeds before any pointer check, so null pointers are accepted when
        // nothing is copied.
        if (_SourceSize == 0ul)
        {
            return 0;
        }

        // Checks run in a fixed order: destination, then source, then size. A call with both
        // pointers null and a nonzero size reports the destination error.
        if (_Destination == null)
        {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            return 22;
        }

        if (_Source == null)
        {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            return 22;
        }

        // Sizes are compared as unsigned bytes. For example, a destination of 8 and a source of 16
        // returns 34 and copies nothing, while equal sizes pass.
        if (_DestinationSize < _SourceSize)
        {
            *_errno() = 34;
            _invalid_parameter_noinfo();
            return 34;
        }

        memmove(_Destination, _Source, _SourceSize);
        return 0;
    }

    /// <summary>
    /// Takes a memory order and ignores it, so the call has no effect.
    /// </summary>
    internal static void emx(std.memory_order _Order)
    {
    }

    /// <summary>
    /// Applies iib to the counter with a delta of -1 and acquire-release ordering. It returns false
    /// only when iib gives back 1 and true for any other value.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool Decrement(@base.AtomicRefCount* self)
    {
        return iib((std.ka*)self, -1, std.memory_order.memory_order_acq_rel) != 1;
    }

    /// <summary>
    /// Reads the counter through iic with acquire ordering, and reports true for any nonzero
    /// result.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool HasAtLeastOneRef(CefRefCount* self)
    {
        return iic((std.kb*)self, std.memory_order.memory_order_acquire) != 0;
    }

    /// <summary>
    /// Makes the fet call on the browser pointer and returns false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool OnChromeCommand(CefCommandHandler* self, ev* browser, int command_id, cef_window_open_disposition_t disposition)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }

        return false;
    }

    /// <summary>
    /// Same fet call on the browser pointer as the handlers around it; it always returns true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ens(CefCommandHandler* self, ev* browser, int command_id)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }

        return true;
    }

    /// <summary>
    /// Identical to ens: it makes the fet call on a non-null browser pointer and returns true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ent(CefCommandHandler* self, ev* browser, int command_id)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }

        return true;
    }

    /// <summary>
    /// Reports every page action icon as visible whatever icon_type is. The BrowserProcessHandler
    /// overload below also answers true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsChromePageActionIconVisible(CefCommandHandler* self, cef_chrome_page_action_icon_type_t icon_type)
    {
        return true;
    }

    /// <summary>
    /// Reports every toolbar button as visible. The BrowserProcessHandler overload of this method
    /// answers false instead.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsChromeToolbarButtonVisible(CefCommandHandler* self, cef_chrome_toolbar_button_type_t button_type)
    {
        return true;
    }

    /// <summary>
    /// Ignores the title. It only makes the fet call when the browser slot is non-zero.
    /// </summary>
    internal unsafe static void OnTitleChange(CefDisplayHandler* self, ev* browser, eu* title)
    {
        // The browser argument is treated as an 8-byte slot. A zero slot skips the call, so an
        // empty browser wrapper is allowed here and in every handler below.
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }
    }

    /// <summary>
    /// The icon URL list is not read. The only effect is the fet call on the browser pointer.
    /// </summary>
    internal unsafe static void OnFaviconURLChange(CefDisplayHandler* self, ev* browser, std.ol* icon_urls)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }
    }

    /// <summary>
    /// The fullscreen flag is ignored apart from the fet call on the browser pointer.
    /// </summary>
    internal unsafe static void OnFullscreenModeChange(CefDisplayHandler* self, ev* browser, [MarshalAs(UnmanagedType.U1)] bool fullscreen)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }
    }

    /// <summary>
    /// Returns false after the fet call; the tooltip text is never read.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool OnTooltip(CefDisplayHandler* self, ev* browser, eu* text)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }

        return false;
    }

    /// <summary>
    /// The status text is not read; only the browser pointer is passed to fet.
    /// </summary>
    internal unsafe static void OnStatusMessage(CefDisplayHandler* self, ev* browser, eu* value)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }
    }

    /// <summary>
    /// Returns false after the fet call; level, message, source and line are not used.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool OnConsoleMessage(CefDisplayHandler* self, ev* browser, cef_log_severity_t level, eu* message, eu* source, int line)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }

        return false;
    }

    /// <summary>
    /// Returns false after the fet call and never writes to new_size.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool OnAutoResize(CefDisplayHandler* self, ev* browser, CefSize* new_size)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }

        return false;
    }

    /// <summary>
    /// The progress value is ignored; only the browser pointer is passed to fet.
    /// </summary>
    internal unsafe static void OnLoadingProgressChange(CefDisplayHandler* self, ev* browser, double progress)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }
    }

    /// <summary>
    /// Returns false after the fet call; cursor, type and custom cursor info are untouched.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool OnCursorChange(CefDisplayHandler* self, ev* browser, HICON__* cursor, cef_cursor_type_t type, CefCursorInfo* custom_cursor_info)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }

        return false;
    }

    /// <summary>
    /// Both access flags are ignored apart from the fet call on the browser pointer.
    /// </summary>
    internal unsafe static void OnMediaAccessChange(CefDisplayHandler* self, ev* browser, [MarshalAs(UnmanagedType.U1)] bool has_video_access, [MarshalAs(UnmanagedType.U1)] bool has_audio_access)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }
    }

    /// <summary>
    /// Returns false after the fet call and leaves new_bounds as it was.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool OnContentsBoundsChange(CefDisplayHandler* self, ev* browser, CefRect* new_bounds)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }

        return false;
    }

    /// <summary>
    /// Returns false after the fet call and never fills rect.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetRootWindowScreenRect(CefDisplayHandler* self, ev* browser, CefRect* rect)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }

        return false;
    }

    /// <summary>
    /// Makes the fet call, then returns true for every url and request method.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool CanDownload(CefDownloadHandler* self, ev* browser, eu* url, eu* request_method)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }

        return true;
    }

    /// <summary>
    /// Returns false after the fet call and never writes through is_keyboard_shortcut.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool OnPreKeyEvent(CefKeyboardHandler* self, ev* browser, fe* @event, tagMSG* os_event, bool* is_keyboard_shortcut)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }

        return false;
    }

    /// <summary>
    /// Returns false after the fet call; the event and os_event are not read.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool OnKeyEvent(CefKeyboardHandler* self, ev* browser, fe* @event, tagMSG* os_event)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }

        return false;
    }

    /// <summary>
    /// popup_id is ignored; only the browser pointer is passed to fet.
    /// </summary>
    internal unsafe static void OnBeforePopupAborted(CefLifeSpanHandler* self, ev* browser, int popup_id)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }
    }

    /// <summary>
    /// Only the browser pointer is passed to fet. windowInfo, client, settings, extra_info and
    /// use_default_window are left as they were.
    /// </summary>
    internal unsafe static void OnBeforeDevToolsPopup(CefLifeSpanHandler* self, ev* browser, CefWindowInfo* windowInfo, ff* client, fg* settings, fh* extra_info, bool* use_default_window)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }
    }

    /// <summary>
    /// Takes only a browser and makes the same fet call that ReleaseBrowser makes.
    /// </summary>
    internal unsafe static void eoy(CefLifeSpanHandler* self, ev* browser)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }
    }

    /// <summary>
    /// Returns false after the fet call on the browser pointer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool DoClose(CefLifeSpanHandler* self, ev* browser)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }

        return false;
    }

    /// <summary>
    /// Same body as eoy: a fet call on a non-null browser pointer.
    /// </summary>
    internal unsafe static void epa(CefLifeSpanHandler* self, ev* browser)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }
    }

    /// <summary>
    /// The three loading flags are ignored apart from the fet call.
    /// </summary>
    internal unsafe static void OnLoadingStateChange(CefLoadHandler* self, ev* browser, [MarshalAs(UnmanagedType.U1)] bool isLoading, [MarshalAs(UnmanagedType.U1)] bool canGoBack, [MarshalAs(UnmanagedType.U1)] bool canGoForward)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }
    }

    /// <summary>
    /// prompt_id and result are ignored; only the browser pointer is passed to fet.
    /// </summary>
    internal unsafe static void OnDismissPermissionPrompt(CefPermissionHandler* self, ev* browser, ulong prompt_id, cef_permission_request_result_t result)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }
    }

    /// <summary>
    /// Like epy and eqa, it makes a fet call on a non-null browser pointer and does nothing more.
    /// </summary>
    internal unsafe static void epw(CefRequestHandler* self, ev* browser)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }
    }

    internal unsafe static void epy(CefRequestHandler* self, ev* browser)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }
    }

    /// <summary>
    /// status, error_code and error_string are not read; only the fet call happens.
    /// </summary>
    internal unsafe static void OnRenderProcessTerminated(CefRequestHandler* self, ev* browser, cef_termination_status_t status, int error_code, eu* error_string)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }
    }

    internal unsafe static void eqa(CefRequestHandler* self, ev* browser)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }
    }

    /// <summary>
    /// Leaves the registrar as passed in, so no preferences are added.
    /// </summary>
    internal unsafe static void OnRegisterCustomPreferences(CefBrowserProcessHandler* self, cef_preferences_type_t type, CefPreferenceRegistrar* registrar)
    {
    }

    internal unsafe static void eqv(CefBrowserProcessHandler* self)
    {
    }

    /// <summary>
    /// Passes the command line slot to fhc, the same call ReleaseCommandLine makes, and does not
    /// change the command line.
    /// </summary>
    internal unsafe static void OnBeforeChildProcessLaunch(CefBrowserProcessHandler* self, gp* command_line)
    {
        ulong num = (ulong)(*(long*)command_line);
        if (num != 0L)
        {
            fhc(num);
        }
    }

    /// <summary>
    /// Makes the fhc call on the command line pointer, then returns false; current_directory is not
    /// read.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool OnAlreadyRunningAppRelaunch(CefBrowserProcessHandler* self, gp* command_line, eu* current_directory)
    {
        ulong num = (ulong)(*(long*)command_line);
        if (num != 0L)
        {
            fhc(num);
        }

        return false;
    }

    /// <summary>
    /// delay_ms is ignored and nothing is scheduled.
    /// </summary>
    internal unsafe static void OnScheduleMessagePumpWork(CefBrowserProcessHandler* self, long delay_ms)
    {
    }

    /// <summary>
    /// Stores hr in the first 4 bytes of self and returns self, so calls can be chained.
    /// </summary>
    internal unsafe static ATL.CAtlException* erd(ATL.CAtlException* self, int hr)
    {
        *(int*)self = hr;
        return self;
    }

    /// <summary>
    /// Converts the thread's last Win32 error to an HRESULT and throws it. A positive value keeps
    /// its low 16 bits and is ORed with 0x80070000; for example, 2 becomes 0x80070002, or
    /// -2147024894 as an int. Zero and values whose top bit is already set pass through unchanged.
    /// </summary>
    internal static void AtlThrowLastWin32()
    {
        uint lastError = GetLastError();
        AtlThrow((int)(((int)lastError > 0) ? ((lastError & 0xFFFF) | 0x80070000) : lastError));
    }

    /// <summary>
    /// Returns 0 and 80 unchanged. 12 throws one code, and 22 and 34 break out to the AtlThrow
    /// calls after the switch. Any other value first calls AtlThrow(-2147467259) and then also
    /// reaches those calls.
    /// </summary>
    internal static int AtlCrtErrorCheck(int nError)
    {
        switch (nError)
        {
            case 0:
            case 80:
                return nError;
            case 12:
                AtlThrow(-2147024882);
                return nError;
            case 22:
            case 34:
                break;
            default:
                AtlThrow(-2147467259);
                break;
        }

        // Reached from case 22 and 34 and from the default case, if AtlThrow returns.
        AtlThrow(-2147024809);
        AtlThrow(-2147024882);
        return nError;
    }

    /// <summary>
    /// Does nothing to the critical section, so no cleanup takes place through this call.
    /// </summary>
    internal unsafe static void erh(ATL.CComCriticalSection* self)
    {
    }

    /// <summary>
    /// Returns 0 when InitializeCriticalSectionEx succeeds. Otherwise it returns the last error
    /// converted the same way as AtlThrowLastWin32, but without throwing, so callers must check the
    /// result.
    /// </summary>
    internal unsafe static int Init(ATL.CComCriticalSection* self)
    {
        int result = 0;
        if (InitializeCriticalSectionEx((_RTL_CRITICAL_SECTION*)self, 0u, 0u) == 0)
        {
            uint lastError = GetLastError();
            result = (int)(((int)lastError > 0) ? ((lastError & 0xFFFF) | 0x80070000) : lastError);
        }

        return result;
    }

    internal unsafe static ATL.ATLSTRINGRESOURCEIMAGE* AtlGetStringResourceImage(HINSTANCE__* hInstance, uint id)
    {
        // Looks up the block holding the string as (id >> 4) + 1, truncated to 16 bits. For
        // example, id 37 gives 37 >> 4 = 2, so block 3; ids 32 to 47 share that block.
        HRSRC__* resource = FindResourceW(hInstance, (ulong)(ushort)((id >> 4) + 1), 6L);
        // A missing block yields null, not an exception.
        if (resource == null)
        {
            return null;
        }

        return AtlGetStringResourceImage(hInstance, resource, id);
    }

    /// <summary>
    /// Frees the BSTR held in the first slot but leaves the slot's value unchanged.
    /// </summary>
    internal unsafe static void erm(ATL.CComBSTR* self)
    {
        SysFreeString(*(long*)self);
    }

    /// <summary>
    /// Registers ert to run when the module exits, through _atexit_m.
    /// </summary>
    internal unsafe static void ers()
    {
        _atexit_m(&ert);
    }

    /// <summary>
    /// Returns its argument unchanged.
    /// </summary>
    internal unsafe static void* esd(ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* self)
    {
        return self;
    }

    internal static void ese()
    {
        erz();
    }

    /// <summary>
    /// Treats the same memory as std.il and hands it to ezn, which calls fen with self as both
    /// arguments.
    /// </summary>
    internal unsafe static void esv(std.gz* self)
    {
        ezn((std.il*)self);
    }

    /// <summary>
    /// Makes the fet call on the browser pointer, then returns false, unlike ens and ent, which
    /// return true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool eti(BrowserProcessHandler* self, ev* browser, int command_id)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }

        return false;
    }

    /// <summary>
    /// Same body as eti: a fet call on a non-null browser pointer, then false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool etj(BrowserProcessHandler* self, ev* browser, int command_id)
    {
        ulong num = (ulong)(*(long*)browser);
        if (num != 0L)
        {
            fet(num);
        }

        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsChromePageActionIconVisible(BrowserProcessHandler* self, cef_chrome_page_action_icon_type_t icon_type)
    {
        return true;
    }

    /// <summary>
    /// Hides every toolbar button, unlike the CefCommandHandler overload, which shows them all.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsChromeToolbarButtonVisible(BrowserProcessHandler* self, cef_chrome_toolbar_button_type_t button_type)
    {
        return false;
    }

    /// <summary>
    /// Zeroes the browser slot, so GetBrowser then returns null and ReleaseBrowser skips its call.
    /// </summary>
    internal unsafe static ev* etq(ev* self)
    {
        *(long*)self = 0L;
        return self;
    }

    internal unsafe static void eud(CefClient* self)
    {
    }

    internal unsafe static void euf(CefLifeSpanHandler* self)
    {
    }

    /// <summary>
    /// Same zeroing for the message router slot, so ReleaseMessageRouter does nothing until a
    /// pointer is stored.
    /// </summary>
    internal unsafe static hb* eul(hb* self)
    {
        *(long*)self = 0L;
        return self;
    }

    /// <summary>
    /// Zeroing overload; the two-argument eum further down stores a pointer and calls ffv on it
    /// instead.
    /// </summary>
    internal unsafe static fq* eum(fq* self)
    {
        *(long*)self = 0L;
        return self;
    }

    /// <summary>
    /// Zeroes the slot so GetWebRtcInternalsClient returns null.
    /// </summary>
    internal unsafe static hc* eun(hc* self)
    {
        *(long*)self = 0L;
        return self;
    }

    internal unsafe static void euq(CefDisplayHandler* self)
    {
    }

    internal unsafe static void eus(CefLoadHandler* self)
    {
    }

    internal unsafe static void euu(CefRequestHandler* self)
    {
    }

    internal unsafe static void euw(CefContextMenuHandler* self)
    {
    }

    internal unsafe static void euy(CefKeyboardHandler* self)
    {
    }

    internal unsafe static void eva(CefDownloadHandler* self)
    {
    }

    internal unsafe static void evc(CefMessageRouterBrowserSide.Handler* self)
    {
    }

    internal unsafe static void eve(CefBrowserProcessHandler* self)
    {
    }

    internal unsafe static void evg(CefPermissionHandler* self)
    {
    }

    internal unsafe static void evi(CefCommandHandler* self)
    {
    }

    /// <summary>
    /// Reinterprets self as std.hp and calls ezk, which passes the object to fel under two views.
    /// </summary>
    internal unsafe static void evj(std.hd* self)
    {
        ezk((std.hp*)self);
    }

    /// <summary>
    /// Reinterprets self as std.ig and calls ezg, which passes the object to feh under two views.
    /// </summary>
    internal unsafe static void evk(std.he* self)
    {
        ezg((std.ig*)self);
    }

    internal unsafe static void evy(CefResourceRequestHandler* self)
    {
    }

    internal unsafe static void exh(CefCompletionCallback* self)
    {
    }

    /// <summary>
    /// Passes the object, viewed as a BindStateHolder, to ijg.
    /// </summary>
    internal unsafe static void exp(@base.hj* self)
    {
        ijg((@base.cef_internal.BindStateHolder*)self);
    }

    /// <summary>
    /// Zeroes the stored pointer, so ezp finds nothing to destroy.
    /// </summary>
    internal unsafe static std.ho* eyu(std.ho* self)
    {
        *(long*)self = 0L;
        return self;
    }

    /// <summary>
    /// Returns the same pointer it was given.
    /// </summary>
    internal unsafe static bool* eyx(bool* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void eza(std.ia* self)
    {
        fhi(self);
    }

    /// <summary>
    /// Calls fkj with the stored pointer only when the slot is non-zero.
    /// </summary>
    internal unsafe static void ezc(ha* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fkj(num);
        }
    }

    /// <summary>
    /// Returns the stored pointer cast without any null check; a zeroed slot gives null.
    /// </summary>
    internal unsafe static WebRtcInternalsClient* GetWebRtcInternalsClient(hc* self)
    {
        return (WebRtcInternalsClient*)(*(long*)self);
    }

    internal unsafe static void ReleaseWebRtcInternalsClient(hc* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fhf(num);
        }
    }

    /// <summary>
    /// Passes the same address twice, viewed as std.kg and as std.kn.
    /// </summary>
    internal unsafe static void ezg(std.ig* self)
    {
        feh((std.kg*)self, (std.kn*)self);
    }

    internal unsafe static void ezj(hs* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fhe(num);
        }
    }

    internal unsafe static void ezk(std.hp* self)
    {
        fel((std.kd*)self, (std.kp*)self);
    }

    /// <summary>
    /// Writes fem's 8-byte result into result and returns result, so the value is handed back
    /// through the caller's buffer.
    /// </summary>
    internal unsafe static std.ij* ezm(std.il* self, std.ij* result, eu* _Keyval)
    {
        *(long*)result = fem(self, _Keyval);
        return result;
    }

    internal unsafe static void ezn(std.il* self)
    {
        fen((std.ki*)self, (std.kq*)self);
    }

    /// <summary>
    /// Stores the new pointer before destroying the old one, so self never holds the object being
    /// torn down. The old object gets iiy followed by a 16-byte delete.
    /// </summary>
    internal unsafe static void ezo(std.ho* self, CloudAPCookieManager* _Ptr)
    {
        CloudAPCookieManager* ptr = (CloudAPCookieManager*)(*(long*)self);
        *(long*)self = (long)_Ptr;
        if (ptr != null)
        {
            iiy(ptr);
            delete(ptr, 16ul);
        }
    }

    /// <summary>
    /// Destroys the held object the same way ezo does, but leaves the now-dangling pointer in the
    /// slot; ezo or eyu must overwrite it before any further use.
    /// </summary>
    internal unsafe static void ezp(std.ho* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            iiy((CloudAPCookieManager*)num);
            delete((void*)num, 16ul);
        }
    }

    /// <summary>
    /// Reads the slot as a GCHandle and casts its Target. A live target of another type throws
    /// InvalidCastException, and a zero slot cannot be turned into a handle.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static IxraVan.Preferences GetTarget(im* self)
    {
        return (IxraVan.Preferences)((GCHandle)(new IntPtr(*(long*)self))).Target;
    }

    /// <summary>
    /// Frees the handle, then zeroes the slot, so a repeated FreeRoot or GetTarget fails on the
    /// zero value rather than touching a freed handle.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void FreeRoot(im* self)
    {
        ((GCHandle)new IntPtr(*(long*)self)).Free();
        *(long*)self = 0L;
    }

    [SecuritySafeCritical]
    internal unsafe static object GetTarget(hh* self)
    {
        return ((GCHandle)new IntPtr(*(long*)self)).Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeRoot(hh* self)
    {
        ((GCHandle)new IntPtr(*(long*)self)).Free();
        *(long*)self = 0L;
    }

    /// <summary>
    /// Gives self a new handle to the same target as other, so each slot owns its own handle and
    /// each must be freed through FreeRoot. Any handle self held before is overwritten.
    /// </summary>
    [SpecialName]
    internal unsafe static hh* ezu(hh* self, hh* other)
    {
        *(long*)self = (long)((IntPtr)GCHandle.Alloc(((GCHandle)new IntPtr(*(long*)other)).Target)).ToPointer();
        return self;
    }

    /// <summary>
    /// A null psz goes to AtlThrow first. Otherwise the result is _wcsicmp's: negative, zero or
    /// positive, ignoring case.
    /// </summary>
    internal unsafe static int CompareNoCase(ATL.gx* self, char* psz)
    {
        if (psz == null)
        {
            AtlThrow(-2147467259);
        }

        return _wcsicmp(*(long*)self, psz);
    }

    /// <summary>
    /// Hands erw the address 24 bytes before the stored character pointer, that is, the block
    /// placed in front of the text.
    /// </summary>
    internal unsafe static void fac(ATL.gx* self)
    {
        erw(*(long*)self - 24);
    }

    internal unsafe static CefMessageRouterBrowserSide* GetMessageRouter(hb* self)
    {
        return (CefMessageRouterBrowserSide*)(*(long*)self);
    }

    /// <summary>
    /// Unlike the other Release methods, this passes the address 8 bytes past the object's start to
    /// fku.
    /// </summary>
    internal unsafe static void ReleaseMessageRouter(hb* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fku(num + 8);
        }
    }

    internal unsafe static CefMessageRouterBrowserSide.Callback* GetMessageRouterCallback(gr* self)
    {
        return (CefMessageRouterBrowserSide.Callback*)(*(long*)self);
    }

    /// <summary>
    /// Zero slots are skipped; anything else goes to fhc, the same call OnBeforeChildProcessLaunch
    /// makes.
    /// </summary>
    internal unsafe static void ReleaseCommandLine(gp* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fhc(num);
        }
    }

    /// <summary>
    /// Like each method down to fbs, this calls one type-specific function on the stored pointer
    /// and leaves the slot's value as it is.
    /// </summary>
    internal unsafe static void faq(gm* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fhb(num);
        }
    }

    internal unsafe static void far(gl* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fgz(num);
        }
    }

    internal unsafe static void fas(gk* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fgy(num);
        }
    }

    internal unsafe static void fat(gj* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fgx(num);
        }
    }

    internal unsafe static void fau(gi* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fgv(num);
        }
    }

    internal unsafe static void fav(gh* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fgt(num);
        }
    }

    internal unsafe static void faw(gg* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fgr(num);
        }
    }

    internal unsafe static void fax(gf* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fgq(num);
        }
    }

    internal unsafe static void fay(ge* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fgo(num);
        }
    }

    internal unsafe static void faz(gd* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fgn(num);
        }
    }

    internal unsafe static void fba(gc* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fgm(num);
        }
    }

    internal unsafe static void fbb(gb* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fgl(num);
        }
    }

    internal unsafe static void fbc(ga* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fgk(num);
        }
    }

    internal unsafe static void fbd(fz* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fgi(num);
        }
    }

    internal unsafe static void fbe(fy* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fgg(num);
        }
    }

    internal unsafe static void fbf(fx* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fgf(num);
        }
    }

    internal unsafe static void fbg(fw* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fgd(num);
        }
    }

    internal unsafe static void fbh(fv* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fgb(num);
        }
    }

    internal unsafe static void fbi(fu* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fga(num);
        }
    }

    internal unsafe static void fbj(ft* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            ffz(num);
        }
    }

    internal unsafe static void fbk(fs* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            ffy(num);
        }
    }

    internal unsafe static void fbl(fr* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            ffx(num);
        }
    }

    internal unsafe static void ReleaseResourceRequestHandler(fq* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            ffw(num);
        }
    }

    /// <summary>
    /// Stores p first, then calls ffv on it if it is non-null, so the wrapper is set before that
    /// call. A null p just leaves a zeroed slot.
    /// </summary>
    internal unsafe static fq* eum(fq* self, CefResourceRequestHandler* p)
    {
        *(long*)self = (long)p;
        if (p != null)
        {
            ffv(p);
        }

        return self;
    }

    internal unsafe static void fbo(fp* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            ffu(num);
        }
    }

    internal unsafe static void fbp(fn* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fft(num);
        }
    }

    internal unsafe static void fbq(fk* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            ffs(num);
        }
    }

    internal unsafe static void fbr(fm* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            ffr(num);
        }
    }

    internal unsafe static void fbs(fo* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            ffq(num);
        }
    }

    /// <summary>
    /// Like the other Get methods, this returns the raw stored pointer without calling anything on
    /// it.
    /// </summary>
    internal unsafe static CefPermissionPromptCallback* GetPermissionPromptCallback(fj* self)
    {
        return (CefPermissionPromptCallback*)(*(long*)self);
    }

    internal unsafe static void ReleasePermissionPromptCallback(fj* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            ffp(num);
        }
    }

    internal unsafe static CefMediaAccessCallback* GetMediaAccessCallback(fi* self)
    {
        return (CefMediaAccessCallback*)(*(long*)self);
    }

    internal unsafe static void ReleaseMediaAccessCallback(fi* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            ffo(num);
        }
    }

    internal unsafe static CefDownloadItemCallback* GetDownloadItemCallback(fd* self)
    {
        return (CefDownloadItemCallback*)(*(long*)self);
    }

    internal unsafe static void ReleaseDownloadItemCallback(fd* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            ffn(num);
        }
    }

    internal unsafe static CefBeforeDownloadCallback* GetBeforeDownloadCallback(fc* self)
    {
        return (CefBeforeDownloadCallback*)(*(long*)self);
    }

    internal unsafe static void ReleaseBeforeDownloadCallback(fc* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            ffm(num);
        }
    }

    internal unsafe static CefDownloadItem* GetDownloadItem(fb* self)
    {
        return (CefDownloadItem*)(*(long*)self);
    }

    internal unsafe static void ReleaseDownloadItem(fb* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            ffl(num);
        }
    }

    internal unsafe static void fcd(fa* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            ffk(num);
        }
    }

    internal unsafe static void fce(ez* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            ffj(num);
        }
    }

    internal unsafe static void fcf(ex* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            ffi(num);
        }
    }

    internal unsafe static CefMenuModel* GetMenuModel(ey* self)
    {
        return (CefMenuModel*)(*(long*)self);
    }

    internal unsafe static void ReleaseMenuModel(ey* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            ffh(num);
        }
    }

    internal unsafe static void ReleaseClient(ff* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            ffg(num);
        }
    }

    /// <summary>
    /// The returned pointer is only a view of the slot; the slot is given up through
    /// ReleaseBrowserHost.
    /// </summary>
    internal unsafe static CefBrowserHost* GetBrowserHost(jd* self)
    {
        return (CefBrowserHost*)(*(long*)self);
    }

    internal unsafe static void ReleaseBrowserHost(jd* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            ffe(num);
        }
    }

    internal unsafe static void fcl(gq* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            ffd(num);
        }
    }

    internal unsafe static void ReleaseRequestContext(go* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            ffc(num);
        }
    }

    internal unsafe static CefCookieManager* GetCookieManager(je* self)
    {
        return (CefCookieManager*)(*(long*)self);
    }

    internal unsafe static void ReleaseCookieManager(je* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fez(num);
        }
    }

    internal unsafe static CefFrame* GetFrame(ew* self)
    {
        return (CefFrame*)(*(long*)self);
    }

    internal unsafe static void ReleaseFrame(ew* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fey(num);
        }
    }

    internal unsafe static CefRequest* GetRequest(fl* self)
    {
        return (CefRequest*)(*(long*)self);
    }

    internal unsafe static void ReleaseRequest(fl* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fex(num);
        }
    }

    internal unsafe static CefProcessMessage* GetProcessMessage(gn* self)
    {
        return (CefProcessMessage*)(*(long*)self);
    }

    internal unsafe static void ReleaseProcessMessage(gn* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            few(num);
        }
    }

    /// <summary>
    /// Copies other's pointer into self, then calls fjx on it when non-zero; the earlier value of
    /// self is not passed to ReleaseProcessMessage here.
    /// </summary>
    [SpecialName]
    internal unsafe static gn* fcv(gn* self, gn* other)
    {
        long num = (*(long*)self = *(long*)other);
        if (num != 0L)
        {
            fjx(num);
        }

        return self;
    }

    internal unsafe static CefListValue* GetListValue(hf* self)
    {
        return (CefListValue*)(*(long*)self);
    }

    internal unsafe static void ReleaseListValue(hf* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fev(num);
        }
    }

    /// <summary>
    /// Same copy rule as fcv, but it calls fjw and works on the list value slot.
    /// </summary>
    [SpecialName]
    internal unsafe static hf* fcy(hf* self, hf* other)
    {
        long num = (*(long*)self = *(long*)other);
        if (num != 0L)
        {
            fjw(num);
        }

        return self;
    }

    internal unsafe static void ReleaseDictionaryValue(fh* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            feu(num);
        }
    }

    internal unsafe static CefBrowser* GetBrowser(ev* self)
    {
        return (CefBrowser*)(*(long*)self);
    }

    /// <summary>
    /// The handlers above make this same fet call on their browser argument.
    /// </summary>
    internal unsafe static void ReleaseBrowser(ev* self)
    {
        ulong num = (ulong)(*(long*)self);
        if (num != 0L)
        {
            fet(num);
        }
    }

    /// <summary>
    /// Calls fii with the C string and 0 as the third argument, then returns self for chaining.
    /// </summary>
    internal unsafe static eu* fdf(eu* self, sbyte* str)
    {
        fii(self, str, 0uL);
        return self;
    }

    /// <summary>
    /// True only when fdk returns 0 for the two strings.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool fdh(eu* self, eu* str)
    {
        return fdk(self, str) == 0;
    }

    internal unsafe static void fdl(eu* self)
    {
        fij(self);
    }

    internal unsafe static void fdp(std.jm* self)
    {
    }

    internal unsafe static void fds(std.jo* self)
    {
    }

    /// <summary>
    /// Self-assignment returns at once. Without that check, fir would run on self before fit copied
    /// from the same object.
    /// </summary>
    internal unsafe static std.eq* fdt(std.eq* self, std.eq* _Right)
    {
        if (self == _Right)
        {
            return self;
        }

        fir(self);
        fit(self, _Right);
        return self;
    }
}
