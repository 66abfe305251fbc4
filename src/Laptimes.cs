/*
 * Stores timed sector crossings per driver and answers timing questions about them. addTime files
 * each time under its lap and sector, keeps every sector list in ascending time order, and records
 * that lap and sector as the driver's latest. getGap and getLead look only at the driver's latest
 * sector and measure against the car one place ahead or the first car. getLapTime subtracts
 * sector-0 times of consecutive laps, so times read as running totals.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Laptimes : MonoBehaviour {
    public GameObject laptime_base;
    public GameObject laptime_content;
    public Dictionary<int, GameObject> laptimes_array;

    /// <summary>
    /// Indexed as laps[lapNum][sector], each holding that sector's records sorted from earliest to
    /// latest time.
    /// </summary>
    private List<List<List<Record>>> laps = new List<List<List<Record>>> ();
    /// <summary>
    /// Overwritten on every addTime, so the last call wins even when it names an earlier lap.
    /// </summary>
    private Dictionary<int, LatestSector> latestSectors = new Dictionary<int, LatestSector> ();

    private class Record {
        public int driverId;
        public double time;

        public Record (int driverId, double time) {
            this.driverId = driverId;
            this.time = time;
        }
    }
    private class LatestSector {
        public int lapNum;
        public int sector;

        public LatestSector (int lapNum, int sector) {
            this.lapNum = lapNum;
            this.sector = sector;
        }
    }
    public void addTime (int driverId, int lapNum, int sector, double time) {
        // Grows lazily so lapNum is a valid index: with Count 1 and lapNum 3, three empty laps are
        // added.
        if (laps.Count < lapNum+1) {
            for (int i=0, max=(lapNum+1-laps.Count); i<max; i++)
                laps.Add(new List<List<Record>>());
        }
        List<List<Record>> lap = laps [lapNum];
        if (lap.Count < sector+1)
        {
            for (int i=0, max=(sector+1-lap.Count); i<max; i++)
                lap.Add(new List<Record>());
        }
        List<Record> s = lap [sector];
        // The record goes before the first strictly larger time, so a tie lands after existing
        // entries: times [10, 12] plus 12 inserts at index 2.
        int tempIndex = 0;
        foreach(Record record in s)
        {
            if (record.time > time) break;
            tempIndex++;
        }
        s.Insert (tempIndex, new Record (driverId, time));
        latestSectors[driverId] = new LatestSector (lapNum, sector);
    }
    public double getGap (int driverId) {
        if (!latestSectors.ContainsKey(driverId)) return 0;
        LatestSector latestSector = latestSectors[driverId];
        int lapNum = latestSector.lapNum;
        int sectorNum = latestSector.sector;
        List<Record> sector = laps [lapNum][sectorNum];
        int driverIndex = 0;
        foreach (Record record in sector) {
            if (record.driverId == driverId) {
                break;
            }
            driverIndex++;
        }
        // Index 0 is the first car in this sector, which has no gap.
        if (driverIndex <= 0) return 0;
        double driverTime = sector[driverIndex].time;
        // Gap to the car one place ahead: 95.4 behind 94.1 gives 1.3.
        double aheadTime = sector[driverIndex - 1].time;
        return driverTime - aheadTime;
    }
    public double getLead (int driverId) {
        if (!latestSectors.ContainsKey (driverId)) return 0;
        LatestSector latestSector = latestSectors [driverId];
        int lapNum = latestSector.lapNum;
        int sectorNum = latestSector.sector;
        List<Record> sector = laps [lapNum][sectorNum];
        int driverIndex = 0;
        foreach (Record record in sector) {
            if (record.driverId == driverId) {
                break;
            }
            driverIndex++;
        }
        if (driverIndex <= 0)
            return 0;
        double driverTime = sector[driverIndex].time;
        // sector[0] holds the earliest time, so this is the distance to the first car.
        double leaderTime = sector[0].time;
        return driverTime - leaderTime;
    }
    public double getLapTime (int driverId, int lapNum) {
        if (!latestSectors.ContainsKey (driverId)) return 0;
        LatestSector latestSector = latestSectors [driverId];
        // A lap the driver has not yet reached yields 0.
        if (latestSector.lapNum < lapNum) return 0;
        if (laps [lapNum].Count < 1) return 0;
        if (lapNum <= 0) return 0;
        double curLap = 0;
        // No break, so if the driver appears more than once, the last match (the largest time) is
        // kept.
        foreach (Record record in laps[lapNum][0]) {
            if (record.driverId == driverId) {
                curLap = record.time;
            }
        }
        // Lap 1 has no earlier lap to subtract.
        if (lapNum == 1) {
            return curLap;
        }
        if (laps [lapNum - 1].Count < 1) return 0;
        double prevLap = 0;
        foreach (Record record in laps[lapNum - 1][0]) {
            if (record.driverId == driverId) {
                prevLap = record.time;
            }
        }
        // Example: lap 2 sector 0 at 185.4 and lap 1 sector 0 at 92.1 give 93.3.
        return curLap - prevLap;
    }
}
