/// <summary>
/// Tags a unit's trip: QueueSend takes it and the arrival callback hands it back. None is a unit
/// with no trip.
/// </summary>
public enum UnitMovementCallbackType {
    None,
    DeliveryTransporter_ToDelivery,
    DeliveryTransporter_ToStorage,
    MarketplaceTransporter_To,
    Ship_From,
    Ship_To,
    MarketplaceTransporter_From,
    WorkerRoute_To,
    WorkerRoute_From,
}
