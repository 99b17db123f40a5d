/*
 * Keeps managed objects reachable from native structures and sets up the module's runtime
 * plumbing. Each root family stores a GCHandle, as a 64-bit integer, in the first 8 bytes of a
 * native slot. InitRoot allocates the handle with a null target, SetTarget swaps the object,
 * GetTarget and ToTarget read it back with a cast, and FreeRoot releases it and zeroes the slot,
 * so a slot goes through Init, then Set and Get, then a single Free. Translate reaches a string
 * dictionary through such a root after EnsureTranslations has built its holder lazily. A
 * reference-counted lock object is created before the two exit lists are allocated, and the
 * remaining helpers wrap native pointer slots, fixed container limits and module-load exceptions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

internal partial class Module1
{
    /// <summary>
    /// Reads the handle from the slot's first 8 bytes and returns its target. The cast throws if
    /// the handle holds another type, and a null target comes back as null. A slot zeroed by
    /// FreeRoot can't be converted back to a GCHandle, so reading it after FreeRoot throws.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe IxraVan.GeolocationPermissionWindow GetTarget(adx* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        return (IxraVan.GeolocationPermissionWindow)handle.Target;
    }

    /// <summary>
    /// Does the same read as GetTarget; both names map to identical code.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe IxraVan.GeolocationPermissionWindow ToTarget(adx* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        return (IxraVan.GeolocationPermissionWindow)handle.Target;
    }

    /// <summary>
    /// Replaces the target inside the existing handle rather than allocating a new one. The slot
    /// value stays the same, so any native copy of it still refers to the new target. Returns root
    /// so calls can be chained.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe adx* SetTarget(adx* root, IxraVan.GeolocationPermissionWindow target)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Target = target;
        return root;
    }

    /// <summary>
    /// Frees the handle so its target can be collected, then zeroes the slot. After this the slot
    /// must not be read or freed again, because a zero slot can't be turned back into a GCHandle.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeRoot(adx* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Free();
        *(long*)root = 0L;
    }

    /// <summary>
    /// Allocates a normal handle with no target and overwrites whatever the slot held before. A
    /// slot that already held a live handle therefore needs FreeRoot first, or that handle is no
    /// longer reachable from the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe adx* InitRoot(adx* root)
    {
        IntPtr handlePtr = (IntPtr)GCHandle.Alloc(null);
        *(long*)root = handlePtr.ToInt64();
        return root;
    }

    /// <summary>
    /// Uses the same handle pattern, with ady slots holding a SelectShare.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe IxraVan.SelectShare GetTarget(ady* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        return (IxraVan.SelectShare)handle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe IxraVan.SelectShare ToTarget(ady* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        return (IxraVan.SelectShare)handle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe ady* SetTarget(ady* root, IxraVan.SelectShare target)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Target = target;
        return root;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeRoot(ady* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Free();
        *(long*)root = 0L;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe ady* InitRoot(ady* root)
    {
        IntPtr handlePtr = (IntPtr)GCHandle.Alloc(null);
        *(long*)root = handlePtr.ToInt64();
        return root;
    }

    /// <summary>
    /// Uses the same handle pattern, with adz slots holding a Downloads object.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe IxraVan.Downloads GetTarget(adz* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        return (IxraVan.Downloads)handle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe IxraVan.Downloads ToTarget(adz* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        return (IxraVan.Downloads)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe adz* SetTarget(adz* root, IxraVan.Downloads target)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Target = target;
        return root;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeRoot(adz* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Free();
        *(long*)root = 0L;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe adz* InitRoot(adz* root)
    {
        IntPtr handlePtr = (IntPtr)GCHandle.Alloc(null);
        *(long*)root = handlePtr.ToInt64();
        return root;
    }

    /// <summary>
    /// aea has only FreeRoot and InitRoot in this set; both behave like the other families.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeRoot(aea* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Free();
        *(long*)root = 0L;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe aea* InitRoot(aea* root)
    {
        IntPtr handlePtr = (IntPtr)GCHandle.Alloc(null);
        *(long*)root = handlePtr.ToInt64();
        return root;
    }

    /// <summary>
    /// Uses the same handle pattern, with aeb slots holding an About object.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe IxraVan.About GetTarget(aeb* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        return (IxraVan.About)handle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe IxraVan.About ToTarget(aeb* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        return (IxraVan.About)handle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe aeb* SetTarget(aeb* root, IxraVan.About target)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Target = target;
        return root;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeRoot(aeb* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Free();
        *(long*)root = 0L;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe aeb* InitRoot(aeb* root)
    {
        IntPtr handlePtr = (IntPtr)GCHandle.Alloc(null);
        *(long*)root = handlePtr.ToInt64();
        return root;
    }

    /// <summary>
    /// Uses the same handle pattern, with aec slots holding an AdvancedPreferencesWindow.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe IxraVan.AdvancedPreferencesWindow GetTarget(aec* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        return (IxraVan.AdvancedPreferencesWindow)handle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe IxraVan.AdvancedPreferencesWindow ToTarget(aec* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        return (IxraVan.AdvancedPreferencesWindow)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe aec* SetTarget(aec* root, IxraVan.AdvancedPreferencesWindow target)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Target = target;
        return root;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeRoot(aec* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Free();
        *(long*)root = 0L;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe aec* InitRoot(aec* root)
    {
        IntPtr handlePtr = (IntPtr)GCHandle.Alloc(null);
        *(long*)root = handlePtr.ToInt64();
        return root;
    }

    /// <summary>
    /// Uses the same handle pattern, with aed slots holding a PreferencesWindow.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe IxraVan.PreferencesWindow GetTarget(aed* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        return (IxraVan.PreferencesWindow)handle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe IxraVan.PreferencesWindow ToTarget(aed* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        return (IxraVan.PreferencesWindow)handle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe aed* SetTarget(aed* root, IxraVan.PreferencesWindow target)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Target = target;
        return root;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeRoot(aed* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Free();
        *(long*)root = 0L;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe aed* InitRoot(aed* root)
    {
        IntPtr handlePtr = (IntPtr)GCHandle.Alloc(null);
        *(long*)root = handlePtr.ToInt64();
        return root;
    }

    /// <summary>
    /// Uses the same handle pattern, with aee slots holding an IncomingCallPopup.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe IxraVan.IncomingCallPopup GetTarget(aee* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        return (IxraVan.IncomingCallPopup)handle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe IxraVan.IncomingCallPopup ToTarget(aee* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        return (IxraVan.IncomingCallPopup)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe aee* SetTarget(aee* root, IxraVan.IncomingCallPopup target)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Target = target;
        return root;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeRoot(aee* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Free();
        *(long*)root = 0L;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe aee* InitRoot(aee* root)
    {
        IntPtr handlePtr = (IntPtr)GCHandle.Alloc(null);
        *(long*)root = handlePtr.ToInt64();
        return root;
    }

    /// <summary>
    /// Uses the same handle pattern, with aef slots holding a NewChatMessagePopup.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe IxraVan.NewChatMessagePopup GetTarget(aef* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        return (IxraVan.NewChatMessagePopup)handle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe IxraVan.NewChatMessagePopup ToTarget(aef* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        return (IxraVan.NewChatMessagePopup)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe aef* SetTarget(aef* root, IxraVan.NewChatMessagePopup target)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Target = target;
        return root;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeRoot(aef* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Free();
        *(long*)root = 0L;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe aef* InitRoot(aef* root)
    {
        IntPtr handlePtr = (IntPtr)GCHandle.Alloc(null);
        *(long*)root = handlePtr.ToInt64();
        return root;
    }

    /// <summary>
    /// Uses the same handle pattern, with aeg slots holding a WaitingForConnectionWindow.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe IxraVan.WaitingForConnectionWindow GetTarget(aeg* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        return (IxraVan.WaitingForConnectionWindow)handle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe IxraVan.WaitingForConnectionWindow ToTarget(aeg* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        return (IxraVan.WaitingForConnectionWindow)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe aeg* SetTarget(aeg* root, IxraVan.WaitingForConnectionWindow target)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Target = target;
        return root;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeRoot(aeg* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Free();
        *(long*)root = 0L;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe aeg* InitRoot(aeg* root)
    {
        IntPtr handlePtr = (IntPtr)GCHandle.Alloc(null);
        *(long*)root = handlePtr.ToInt64();
        return root;
    }

    /// <summary>
    /// aeh slots hold a string, and this family has no ToTarget.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe string GetTarget(aeh* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        return (string)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe aeh* SetTarget(aeh* root, string target)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Target = target;
        return root;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeRoot(aeh* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Free();
        *(long*)root = 0L;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe aeh* InitRoot(aeh* root)
    {
        IntPtr handlePtr = (IntPtr)GCHandle.Alloc(null);
        *(long*)root = handlePtr.ToInt64();
        return root;
    }

    /// <summary>
    /// Writes a Preferences object into the handle that InitRoot(im*) placed in the slot; only
    /// these two members exist for it here.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe im* SetTarget(im* root, IxraVan.Preferences target)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Target = target;
        return root;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe im* InitRoot(im* root)
    {
        IntPtr handlePtr = (IntPtr)GCHandle.Alloc(null);
        *(long*)root = handlePtr.ToInt64();
        return root;
    }

    /// <summary>
    /// Reads a GDI handle from the first 8 bytes and skips it when it is zero. The slot is cleared
    /// only when Win32 DeleteObject reports success (nonzero), so a failed delete leaves the handle
    /// in place.
    /// </summary>
    internal static unsafe void DeleteGdiObject(WTL.iq* gdiObject)
    {
        ulong handle = (ulong)(*(long*)gdiObject);
        if (handle != 0ul && DeleteObject(handle) != 0)
        {
            *(long*)gdiObject = 0L;
        }
    }

    /// <summary>
    /// Returns the raw pointer stored in the slot; no reference is added or released.
    /// </summary>
    internal static unsafe CefRequestContext* GetRequestContext(go* reference)
    {
        return (CefRequestContext*)(*(long*)reference);
    }

    internal static unsafe CefPreferenceManager* GetPreferenceManager(aej* reference)
    {
        return (CefPreferenceManager*)(*(long*)reference);
    }

    /// <summary>
    /// Passes the stored pointer to htq only when it is nonzero. The slot keeps its value
    /// afterwards.
    /// </summary>
    internal static unsafe void ReleasePreferenceManager(aej* reference)
    {
        ulong pointer = (ulong)(*(long*)reference);
        if (pointer != 0ul)
        {
            htq(pointer);
        }
    }

    internal static unsafe void DestroyList(std.ol* list)
    {
        huk(list);
    }

    /// <summary>
    /// The list argument is ignored; the iterator holds only the node pointer.
    /// </summary>
    internal static unsafe std.aer* MakeIterator(std.aer* iterator, std.aek* node, std.ael* list)
    {
        *(long*)iterator = (long)node;
        return iterator;
    }

    /// <summary>
    /// Writes 0.0f into the first 4 bytes of loadFactor and returns the same pointer.
    /// </summary>
    internal static unsafe std.aem* InitLoadFactor(std.aem* loadFactor)
    {
        *(float*)loadFactor = 0f;
        return loadFactor;
    }

    /// <summary>
    /// Forwards to hwl with a default exact-args tag and returns the same pair pointer.
    /// </summary>
    internal static unsafe std.aen* ConstructPair(std.aen* pair, std.eq* owner, std.eq* first, std.eq* second, std.eq* third, bool* inserted)
    {
        hwl(pair, default(std._Exact_args_t), owner, first, second, third, inserted);
        return pair;
    }

    internal static unsafe void DestroyBindStateBase(@base.cef_internal.ado* state)
    {
    }

    /// <summary>
    /// Does nothing for null. Otherwise it passes the state to hwd along with 1u.
    /// </summary>
    internal static unsafe void DestroyBindState(@base.cef_internal.BindStateBase* self)
    {
        if (self != null)
        {
            hwd((@base.cef_internal.ado*)self, 1u);
        }
    }

    /// <summary>
    /// Passes the stored pointer to htu only when it is nonzero.
    /// </summary>
    internal static unsafe void ReleaseOwned(std.afd* owner)
    {
        ulong pointer = (ulong)(*(long*)owner);
        if (pointer != 0ul)
        {
            htu(pointer);
        }
    }

    /// <summary>
    /// Stores the pointer that hww returns into the container's first 8 bytes, replacing what was
    /// there.
    /// </summary>
    internal static unsafe void AllocateHead(std.adr* container)
    {
        *(long*)container = (long)hww((std.aeo*)container);
    }

    /// <summary>
    /// The search byte is reinterpreted as unsigned, so -1 becomes 0xFF. __std_find_trivial_1
    /// returns a pointer to the first matching byte in [first, last), or last when nothing matches.
    /// </summary>
    internal static unsafe sbyte* FindChar(sbyte* first, sbyte* last, sbyte* value)
    {
        sbyte searched = *value;
        bool inRange = -128 <= searched && searched <= 127;
        if (!inRange)
        {
            return last;
        }
        return (sbyte*)__std_find_trivial_1((void*)first, (void*)last, (byte)searched);
    }

    internal static unsafe void ConstructElement(std.eq* target, std.eq* source)
    {
        jwd(target, source);
    }

    /// <summary>
    /// Copies the 8-byte pointer value from source into target.
    /// </summary>
    internal static unsafe void CopyPointer(std.aep** target, std.aep** source)
    {
        *(long*)target = *(long*)source;
    }

    /// <summary>
    /// Returns a fixed element limit that doesn't depend on the container's contents; the other
    /// MaxSize overloads work the same way.
    /// </summary>
    internal static unsafe ulong MaxSize(std.adi* container)
    {
        return 576460752303423487ul;
    }

    internal static unsafe ulong MaxSize(std.adw* container)
    {
        return 88686269585142075ul;
    }

    internal static unsafe ulong MaxSize(std.ia* container)
    {
        return 256204778801521550ul;
    }

    internal static unsafe void CopyPointer(std.aek** target, std.aek** source)
    {
        *(long*)target = *(long*)source;
    }

    internal static unsafe void AssignPointer(std.aep** target, std.aep** source)
    {
        *(long*)target = *(long*)source;
    }

    internal static unsafe void DestroyAllocator(std.afk* allocator)
    {
    }

    internal static unsafe ulong MaxSize(std.adu* container)
    {
        return 2305843009213693951ul;
    }

    /// <summary>
    /// Passes the stored pointer to hza only when it is nonzero.
    /// </summary>
    internal static unsafe void ReleaseClearGuard(std.adg._Clear_guard* guard)
    {
        ulong pointer = (ulong)(*(long*)guard);
        if (pointer != 0ul)
        {
            hza(pointer);
        }
    }

    internal static unsafe void AssignPointer(std.aek** target, std.aek** source)
    {
        *(long*)target = *(long*)source;
    }

    internal static unsafe ulong MaxSize(std.adr* container)
    {
        return 384307168202282325ul;
    }

    /// <summary>
    /// Follows the same lazy pattern as GetFenlarioModern, using an 8-byte block built by idf. The
    /// memory is freed if idf throws, and a null allocation leaves the instance null, so later
    /// calls retry.
    /// </summary>
    internal static unsafe void EnsureTranslations()
    {
        if (translationsInstance == null)
        {
            Translations* memory = (Translations*)@new(8ul);
            bool constructed = false;
            Translations* created;
            try
            {
                created = memory != null ? idf(memory) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete((void*)memory, 8ul);
                }
            }
            translationsInstance = created;
        }
    }

    /// <summary>
    /// A null key gives an empty string. Otherwise the key is turned into a managed string and
    /// looked up in the dictionary reached through the root in translationsInstance. A missing key
    /// or a null value returns the key text itself, so an untranslated "Cancel" comes back as
    /// "Cancel".
    /// </summary>
    internal static unsafe string Translate(sbyte* key)
    {
        if (key == null)
        {
            return "";
        }
        EnsureTranslations();
        string keyText = new string(key);
        string translated;
        if (GetTarget((agz*)translationsInstance).TryGetValue(keyText, out translated) && translated != null)
        {
            return translated;
        }
        return keyText;
    }

    internal static unsafe void DestroyEntries(std.agx* entries)
    {
        idr(entries);
    }

    /// <summary>
    /// agz slots hold the Dictionary that Translate reads from.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe Dictionary<string, string> GetTarget(agz* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        return (Dictionary<string, string>)handle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe agz* SetTarget(agz* root, Dictionary<string, string> target)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Target = target;
        return root;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeRoot(agz* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Free();
        *(long*)root = 0L;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe agz* InitRoot(agz* root)
    {
        IntPtr handlePtr = (IntPtr)GCHandle.Alloc(null);
        *(long*)root = handlePtr.ToInt64();
        return root;
    }

    /// <summary>
    /// Passes the stored pointer to idr only when it is nonzero.
    /// </summary>
    internal static unsafe void ReleaseEntries(std.aha* owner)
    {
        ulong pointer = (ulong)(*(long*)owner);
        if (pointer != 0ul)
        {
            idr(pointer);
        }
    }

    internal static unsafe ulong MaxSize(std.agx* container)
    {
        return 2305843009213693951ul;
    }

    /// <summary>
    /// Uses the same handle pattern, with xf slots holding a delegate_proxy_type.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe PCDirectoryApp.delegate_proxy_type GetTarget(xf* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        return (PCDirectoryApp.delegate_proxy_type)handle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe PCDirectoryApp.delegate_proxy_type ToTarget(xf* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        return (PCDirectoryApp.delegate_proxy_type)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe xf* SetTarget(xf* root, PCDirectoryApp.delegate_proxy_type target)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Target = target;
        return root;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeRoot(xf* root)
    {
        IntPtr handlePtr = new IntPtr(*(long*)root);
        GCHandle handle = (GCHandle)handlePtr;
        handle.Free();
        *(long*)root = 0L;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe xf* InitRoot(xf* root)
    {
        IntPtr handlePtr = (IntPtr)GCHandle.Alloc(null);
        *(long*)root = handlePtr.ToInt64();
        return root;
    }

    /// <summary>
    /// Rebuilds a GCHandle from the stored lockHandle pointer and returns it boxed. A null
    /// lockHandle gives null.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe ValueType GetLockHandle()
    {
        if (lockHandle != null)
        {
            return GCHandle.FromIntPtr(new IntPtr(lockHandle));
        }
        return null;
    }

    /// <summary>
    /// Clears lockHandle first and then hands value to ifk.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void SetLockObject(object value)
    {
        lockHandle = null;
        ifk(value);
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsLockInitialized()
    {
        return ifl() != null;
    }

    /// <summary>
    /// The first reference creates a fresh object and resets the count to 0 before incrementing it.
    /// So after one call the count is 1, and after a second call it is 2.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void AddLockReference()
    {
        if (!IsLockInitialized())
        {
            SetLockObject(new object());
            lockReferenceCount = 0;
        }
        lockReferenceCount = lockReferenceCount + 1;
    }

    /// <summary>
    /// Each call decrements the count, and ifm runs only when the count reaches exactly 0. Calls
    /// must therefore pair one-to-one with AddLockReference.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void RemoveLockReference()
    {
        lockReferenceCount = lockReferenceCount - 1;
        if (lockReferenceCount == 0)
        {
            ifm();
        }
    }

    /// <summary>
    /// Calls Monitor.Enter on the object from ifl, and Monitor throws if that object is null.
    /// TryEnterLock checks for the object first.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void EnterLock()
    {
        Monitor.Enter(ifl());
    }

    /// <summary>
    /// Must run on the thread that entered the lock; otherwise Monitor.Exit throws
    /// SynchronizationLockException.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void ExitLock()
    {
        Monitor.Exit(ifl());
    }

    /// <summary>
    /// Enters only when the lock object exists and returns whether it did, so the caller knows
    /// whether a matching exit is needed.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryEnterLock()
    {
        bool entered = false;
        if (IsLockInitialized())
        {
            EnterLock();
            entered = true;
        }
        return entered;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryExitLock()
    {
        bool exited = false;
        if (IsLockInitialized())
        {
            ExitLock();
            exited = true;
        }
        return exited;
    }

    /// <summary>
    /// Adds a reference, creating the object if needed, and reports whether the object now exists.
    /// ReleaseLock drops that reference.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool InitializeLock()
    {
        AddLockReference();
        return IsLockInitialized();
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ReleaseLock()
    {
        RemoveLockReference();
    }

    /// <summary>
    /// Allocates the exit list only once the lock is ready. It reserves 256 bytes, stores the start
    /// encoded with Win32 EncodePointer, and sets end equal to begin so the list starts empty. With
    /// 8-byte entries, 256 bytes hold 32, which gives the size of 32. Returns 1 on success and 0
    /// when the lock isn't initialized.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe int _initatexit_m()
    {
        int result = 0;
        if (InitializeLock())
        {
            IntPtr block = Marshal.AllocHGlobal(256);
            __onexitbegin_m = (delegate*<void>*)EncodePointer(block.ToPointer());
            __onexitend_m = __onexitbegin_m;
            __exit_list_size = 32ul;
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Sets up the app-domain list the same way, but always returns 1. When the lock can't be
    /// initialized, the list fields are left untouched.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe int _initatexit_app_domain()
    {
        if (InitializeLock())
        {
            IntPtr block = Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(block.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32ul;
        }
        return 1;
    }

    /// <summary>
    /// Always throws, keeping both the primary and the nested exception behind a fixed message.
    /// </summary>
    internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
    {
        throw new d.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    /// <summary>
    /// Always throws; this overload has no inner exception, and the next one wraps one.
    /// </summary>
    internal static void ThrowModuleLoadException(string errorMessage)
    {
        throw new d.ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
    {
        throw new d.ModuleLoadException(errorMessage, innerException);
    }

    internal static void RegisterModuleUninitializer(EventHandler handler)
    {
        d.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }
}
