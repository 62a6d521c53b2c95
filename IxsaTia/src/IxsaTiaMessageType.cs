namespace IxsaTia {
    /// <summary>
    /// NOTE WELL: Important: Only add new values on the end of this list!
    /// </summary>
    public enum IxsaTiaMessageType : byte {
        /// <summary>
        /// The values are bytes on the wire, so at most 256 can exist, Length included. Values must
        /// only be appended before Length so that both ends of a connection agree on them.
        /// </summary>
        None = 0,
        FromServerToClient_Challenge,
        FromClientToServer_RespondToChallenge,
        FromServerToClient_RejectChallengeResponse,
        FromServerToClient_AcceptChallengeResponse,
        FromClientToServer_SignalWorldReceivedAndReadyToRock,

        Length
    } //IxsaTiaMessageType
}
