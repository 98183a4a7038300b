/*
 * Declares delegates for profile and user-name events, a WCF contract for bringing an application
 * to the front, passing it arguments and reading the owner's user name, an interface for
 * refreshing UI texts, and key modifier flags.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace QuanoRex.Util
{
    public delegate void ActiveProfileUpdatedDelegate(QuanoRexProfileSettings activeProfile);

    public delegate String GetUserName();

    public delegate void ProfileChanged();

    public delegate void ProfileListChangeDelegate(List<QuanoRexProfileSettings> availibleProfiles);

    [ServiceContract]
    internal interface ISingleInstanceService
    {
        [OperationContract(IsOneWay = true)]
        void BringToFront(Guid appGuid);

        [OperationContract(IsOneWay = true)]
        void ProcessArguments(Guid appGuid, string[] args);

        [OperationContract(IsOneWay = false)]
        string GetOwnerUserName();
    }

    internal interface ITextManagerInterface
    {
        void UpdateUITexts();
    }

    /// <summary>
    /// Powers of two, so values combine bitwise, for example Control | Shift is 6.
    /// </summary>
    public enum KeyModifiers
    {
        None = 0,
        Alt = 1,
        Control = 2,
        Shift = 4,
        Windows = 8
    }
}
