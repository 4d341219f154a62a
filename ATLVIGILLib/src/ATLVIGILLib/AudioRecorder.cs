/*
 * Wraps a native audio recorder. Live, view and status-window settings are exposed as properties,
 * and per-channel values as get_/set_ methods. Volume and audio settings go straight to native
 * calls. Channel recording, active and record-mode values go through PropertyAccessor fields built
 * in the constructor. Each accessor is bound to this object and a native getter, and only the
 * recording accessor also has a setter. StartRecorder and StopRecorder forward to the native
 * recorder, with a window handle given at start.
 */
using System;
using Vigil.PInvoke;
using Vigil.PInvoke.Common;
using Variant = Vigil.PInvoke.Common.Variant;
using System.Runtime.InteropServices;

namespace ATLVIGILLib {
    public class AudioRecorder : AbstractNativeObjectWrapper, IAudioRecorder {
        public int LiveChannel {
            get => AudioRecorderPInvoke.CAudioRecorder__get_LiveChannel(m_oNativeHandle);
            set => AudioRecorderPInvoke.CAudioRecorder__put_LiveChannel(m_oNativeHandle, value);
        }
        public int get_Volume(eVolumeSelection volumnSelection, int Channel) {
            return AudioRecorderPInvoke.CAudioRecorder__get_Volume(m_oNativeHandle, volumnSelection, Channel);
        }
        public void set_Volume(eVolumeSelection volumnSelection, int Channel, int newVal) {
            AudioRecorderPInvoke.CAudioRecorder__put_Volume(m_oNativeHandle, volumnSelection, Channel, newVal);
        }
        /// <summary>
        /// Volumes are read and set per selection and channel through get_Volume/set_Volume.
        /// </summary>
        public int[] Volume { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        /// <summary>
        /// Indexes the accessors created in the constructor, so these methods rely on that
        /// constructor having run; ChannelActive and ChannelRecordMode were given no setter, so
        /// only their getters are offered.
        /// </summary>
        public bool get_ChannelRecording(int nChannel) => ChannelRecording[nChannel];
        public void set_ChannelRecording(int nChannel, bool newVal) => ChannelRecording[nChannel] = newVal;
        public bool get_ChannelActive(int nChannel) => ChannelActive[nChannel];
        public eAudioRecordMode get_ChannelRecordMode(int nChannel) => ChannelRecordMode[nChannel];
        public IntPtr StatusWindow {
            get => AudioRecorderPInvoke.CAudioRecorder__get_StatusWindow(m_oNativeHandle);
            set => AudioRecorderPInvoke.CAudioRecorder__put_StatusWindow(m_oNativeHandle, value);
        }
        public IntPtr ViewWindow {
            get => AudioRecorderPInvoke.CAudioRecorder__get_ViewWindow(m_oNativeHandle);
            set => AudioRecorderPInvoke.CAudioRecorder__put_ViewWindow(m_oNativeHandle, value);
        }
        public int ViewChannel {
            get => AudioRecorderPInvoke.CAudioRecorder__get_ViewChannel(m_oNativeHandle);
            set => AudioRecorderPInvoke.CAudioRecorder__put_ViewChannel(m_oNativeHandle, value);
        }

        /// <summary>
        /// The channel is narrowed from long to int because the native call takes an int.
        /// </summary>
        public tagAudioSettings get_AudioSettings(long nChannel) {
            return AudioRecorderPInvoke.CAudioRecorder__get_AudioSettings(m_oNativeHandle, (int)nChannel);
        }
        public void AudioForceRecord(int Channel, bool Active) {
            AudioRecorderPInvoke.CAudioRecorder__AudioForceRecord(m_oNativeHandle, Channel, Active);
        }
        public void StartRecorder(IntPtr Wnd) {
            AudioRecorderPInvoke.CAudioRecorder__StartRecorder(m_oNativeHandle, Wnd);
        }
        public void StopRecorder() {
            AudioRecorderPInvoke.CAudioRecorder__StopRecorder(m_oNativeHandle);
        }

        public AudioRecorder()
            : base(
                AudioRecorderPInvoke.CAudioRecorder__new,
                AudioRecorderPInvoke.CAudioRecorder__delete
            ) {
            // The accessors are set up here, after the base constructor runs. Each lambda takes
            // the handle as an argument rather than capturing m_oNativeHandle.
            ChannelRecording = new PropertyAccessor<int, bool>(
                this,
                (handle, nChannel) => AudioRecorderPInvoke.CAudioRecorder__get_ChannelRecording(handle, nChannel),
                (handle, nChannel, newVal) => AudioRecorderPInvoke.CAudioRecorder__put_ChannelRecording(handle, nChannel, newVal)
            );
            // The setter is null: channel activity is only read through this accessor.
            ChannelActive = new PropertyAccessor<int, bool>(
                this,
                (handle, nChannel) => AudioRecorderPInvoke.CAudioRecorder__get_ChannelActive(handle, nChannel),
                null
            );
            ChannelRecordMode = new PropertyAccessor<int, eAudioRecordMode>(
                this,
                (handle, nChannel) => AudioRecorderPInvoke.CAudioRecorder__get_ChannelRecordMode(handle, nChannel),
                null
            );
        }

       /// <summary>
       /// These are public fields that are not readonly, so assigning a new accessor changes what
       /// the get_/set_ channel methods above use.
       /// </summary>
       public PropertyAccessor<int, bool> ChannelRecording;
       public PropertyAccessor<int, bool> ChannelActive;
       public PropertyAccessor<int, eAudioRecordMode> ChannelRecordMode;
    }
}
