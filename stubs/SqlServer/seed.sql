-- Sample JalvaVan data: one view over rental units, with a nullable deregistration date.
CREATE TABLE Eenheden (
    UnitId INTEGER PRIMARY KEY,
    Adres TEXT NOT NULL,
    Oppervlakte REAL,
    WijzigingsDatum DATETIME NOT NULL,
    AfmeldDatum DATETIME NULL
);

INSERT INTO Eenheden (UnitId, Adres, Oppervlakte, WijzigingsDatum, AfmeldDatum) VALUES
    (1001, 'Dorpsstraat 1, Nortavik', 72.5, '2026-01-12 09:30:00', NULL),
    (1002, 'Dorpsstraat 3, Nortavik', 68.0, '2026-02-03 14:05:00', NULL),
    (1003, 'Dorpsstraat 5, Nortavik', 91.2, '2026-02-17 11:45:00', '2026-06-30 00:00:00'),
    (1004, 'Kerkplein 2, Nortavik', 55.4, '2026-03-01 08:00:00', NULL),
    (1005, 'Kerkplein 4, Nortavik', 60.0, '2026-03-22 16:20:00', NULL),
    (1006, 'Havenweg 10, Jalva', 104.8, '2026-04-05 10:10:00', '2026-09-01 00:00:00'),
    (1007, 'Havenweg 12, Jalva', 99.9, '2026-04-18 13:35:00', NULL),
    (1008, 'Molenlaan 7, Jalva', 83.3, '2026-05-09 09:00:00', NULL),
    (1009, 'Molenlaan 9, Jalva', NULL, '2026-06-14 15:50:00', NULL),
    (1010, 'Molenlaan 11, Jalva', 77.7, '2026-07-02 12:00:00', NULL);

CREATE VIEW vw_JalvaVanEenheden AS
    SELECT UnitId, Adres, Oppervlakte, WijzigingsDatum, AfmeldDatum FROM Eenheden;
