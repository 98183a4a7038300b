/*
 * Defines a WCF duplex contract between a plugin service and its named clients. A client names
 * itself through Connect, then uses request-reply calls for profile settings, input languages, pen
 * details and text to speech, and sends text one way. The service pushes scan results, button,
 * pen, profile and closing events back through the callback interface, mostly one way.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Description;using System.ServiceModel;
using System.Windows.Threading;
using QuanoRex;
using BelleNex;
using PrisaRex;
using QuanoRex.Util;
using BelleNex.Util;
using SVOX;
using System.Runtime.Serialization;



namespace QuanoRex.PluginService
{
    /// <summary>
    /// Only members marked EnumMember are serialized by the data contract serializer; every value
    /// here is marked, so all five can cross the wire.
    /// </summary>
    [DataContract]
    public enum QuanoRexConnectionStatus
    {
        [EnumMember]
        STATUS_NA,
        [EnumMember]
        CONNECTION_OK,
        [EnumMember]
        CONNECTION_FAIL,
        [EnumMember]
        CONNECTION_REFUSED,
        [EnumMember]
        HAS_CLIENT_CONNECTION
    }

    public delegate void TextDelegate(string clientName, string text);

    public delegate bool ConnectedDelegate(String clientName);

    public interface ICPenCallback
    {
        [OperationContract(IsOneWay = true)]
        void NewScanComplete(QuanoRexMessage msg);

        [OperationContract(IsOneWay = true)]
        void ServerClosing();

        [OperationContract(IsOneWay = true)]
        void ButtonDown();

        [OperationContract(IsOneWay = true)]
        void PenConnect(bool connect);

        /// <summary>
        /// Unlike the other callbacks this is request-reply, so the service's call blocks until the
        /// client answers, and an unreachable client surfaces at the service as an exception.
        /// </summary>
        [OperationContract(IsOneWay = false)]
        void PingFromServer();

        [OperationContract(IsOneWay = true)]
        void ActiveButton(int buttonId);

        [OperationContract(IsOneWay = true)]
        void ActiveProfileChanged(string profileName);
    }

    /// <summary>
    /// SessionMode.Required needs a binding with sessions, and CallbackContract makes the contract
    /// duplex, so the binding must also carry callbacks to the client.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(ICPenCallback), SessionMode = SessionMode.Required)]
    public interface ICPenPluginService
    {
        /// <summary>
        /// Request-reply, so the out status comes back with the bool; the one-way operations here
        /// all return void and take no out parameters.
        /// </summary>
        [OperationContract(IsInitiating = true)]
        bool Connect(string clientName, out QuanoRexConnectionResult status);

        [OperationContract(IsOneWay = false)]
        void Disconnect(string clientName);

        /// <summary>
        /// One way: the client does not wait, and a failure while handling the text is not reported
        /// back.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void TextFromClient(String clientName, String text);

        [OperationContract(IsOneWay = false)]
        bool KeepAlive();

        [OperationContract(IsOneWay = false)]
        bool UpdateClientProfile(QuanoRexClient client);

        [OperationContract(IsOneWay = false)]
        QuanoRexClient GetProfileSettings(string clientName);

        [OperationContract(IsOneWay = false)]
        String GetActiveProfileName();

        [OperationContract(IsOneWay = false)]
        IList<QuanoRexInputLanguage> GetAvailableLanguages();

        [OperationContract(IsOneWay = false)]
        IList<QuanoRexInputLanguage> LCIDToQuanoRexInputLanguage(List<int> LCIDs);

        [OperationContract(IsOneWay = false)]
        bool IsPenConnected();

        [OperationContract(IsOneWay = false)]
        string GetPenType();

        [OperationContract(IsOneWay = false)]
        string GetPrisaRexVersion();

        [OperationContract(IsOneWay = false)]
        string GetQuanoRexSerialNr();

        [OperationContract(IsOneWay = false)]
        string GetQuanoRexFWVersion();

        [OperationContract(IsOneWay = false)]
        bool DoTextToSpeech(string text);

        [OperationContract(IsOneWay = true)]
        void AbortTextToSpeech();

        [OperationContract(IsOneWay = false)]
        IList<BelleNex.Util.VoiceInfo> GetTTSVoices();

        [OperationContract(IsOneWay = false)]
        bool IsFreeVoiceInstalled();

        [OperationContract(IsOneWay = false)]
        void InstallFreeTTSVoice();

        [OperationContract(IsOneWay = false)]
        void SetTTSVoice(string voice);

        [OperationContract(IsOneWay = false)]
        string GetActiveTTSVoice();
    }
}
