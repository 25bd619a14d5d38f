// The per-side bridge states (ofrState/bidState) of bridgeOrder, BridgeReserveReviews and
// BridgeReserveState are the states BridgeHisPo reads as ECDBridgeState: one enum, two names.
global using BridgeState = RALMETEC.Broker.Plugin.Model.ECDBridgeState;
