/// <summary>
/// Named option sets shared by the game: level kinds, highway traffic directions, text casing,
/// purchase outcomes, gear modes, camera and light states, and on/off/toggle changes.
/// </summary>
public enum LevelType { Checkpoint, Drift, Park, Highway, FreeRide, FreeOneWay, FreeTwoWay }

public enum HighwayDirections { OneDirection, DoubleDirection }

public enum TextTransform { Default, UpperCase, Capitalize }

public enum PurchaseResult { PurchaseSuccessful, AlreadyPurchased, DeficientMoney, ProductNotFound }

public enum PurchaseStatus { Purchased }

public enum GearTypes { FullAutomatic, SemiAutomatic, RealAutomatic }

public enum GameMode { GamePlay, Menu }

public enum CamLocation { Interior, Exterior }

public enum LightStatus { Off, On }

public enum StatusChange { On, Off, Toggle }
