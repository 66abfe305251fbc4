/*
 * Stores a track's benchmarks grouped by racing channel, grid slot and pit slot, picks the one
 * that applies to a car at a given moment, and saves or restores the whole set as a binary
 * message. Every add method also registers the benchmark in one id-keyed dictionary.
 * setSourceDestinationPointers walks that dictionary to turn each benchmark's source and
 * destination ids into object links. loadData reads the sections in the same order saveData writes
 * them and resolves links only after all four are in, so a link may point into any section. The
 * DRS bounds read back by loadData go into static fields shared by every instance.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;		
using System.IO;
using Network;

public class TrackBenchmark {
	private int trackId;
	/// <summary>
	/// One benchmark per racing channel, keyed by channel id, and also registered in benchmarks
	/// under its own id.
	/// </summary>
	private Dictionary<int, Benchmark> mainBenchmarks = new Dictionary<int, Benchmark>();
	/// <summary>
	/// Outer key is the racing channel and inner key the grid position, so each channel holds one
	/// start benchmark per grid slot.
	/// </summary>
	private Dictionary<int, Dictionary<int, Benchmark>> startBenchmarks = new Dictionary<int, Dictionary<int, Benchmark>> ();
	private Dictionary<int, Benchmark> pitInBenchmarks = new Dictionary<int, Benchmark>();
	private Dictionary<int, Benchmark> pitOutBenchmarks = new Dictionary<int, Benchmark>();
	/// <summary>
	/// Flat index of every benchmark added through the add methods, keyed by Benchmark id. Ids must
	/// be unique across all four groups, because Add throws on a repeat.
	/// </summary>
	private Dictionary<int, Benchmark> benchmarks = new Dictionary<int, Benchmark> ();
	/// <summary>
	/// Static, so a loadData on any instance overwrites the value seen by all instances.
	/// </summary>
	public static float drsEnd;

	public TrackBenchmark(int trackId) {
		this.trackId = trackId;
	}

	public int getTrackId() {
		return trackId;
	}

	public static float drsStart = 0f;
	/// <summary>
	/// Returns the shared static value, not one tied to this instance's trackId.
	/// </summary>
	public float getDRSStart() {
		return TrackBenchmark.drsStart;
	}

	/// <summary>
	/// Returns null for an unknown id instead of throwing, so setSourceDestinationPointers leaves a
	/// link empty when its id is not registered.
	/// </summary>
	public Benchmark getBenchmark(int id) {
		if (benchmarks.ContainsKey (id)) {
			return benchmarks [id];
		}
		return null;
	}

	/// <summary>
	/// Dictionary.Add throws ArgumentException on a repeated key. If the channel is new but the
	/// benchmark id is already taken, the channel entry is kept without a matching entry in the
	/// flat index.
	/// </summary>
	public void addMainBenchmark(int racingChannelId, Benchmark mainBenchmark) {
		mainBenchmarks.Add (racingChannelId, mainBenchmark);
		benchmarks.Add (mainBenchmark.getId (), mainBenchmark);
	}

	/// <summary>
	/// The indexer throws KeyNotFoundException when the channel has no main benchmark, unlike
	/// getBenchmark, which returns null.
	/// </summary>
	public Benchmark getMainBenchmark(int racingChannelId) {
		return mainBenchmarks [racingChannelId];
	}

	/// <summary>
	/// Creates the inner grid dictionary for a channel on first use. A repeated grid position
	/// within the same channel throws.
	/// </summary>
	public void addStartBenchmark(int racingChannelId, int gridPosition, Benchmark startBenchmark) {
		if (startBenchmarks.ContainsKey (racingChannelId)) {
			startBenchmarks [racingChannelId].Add (gridPosition, startBenchmark);
		} else {
			Dictionary<int, Benchmark> tmp = new Dictionary<int, Benchmark> ();
			tmp.Add (gridPosition, startBenchmark);
			startBenchmarks.Add (racingChannelId, tmp);
		}
		benchmarks.Add (startBenchmark.getId (), startBenchmark);
	}

	/// <summary>
	/// Throws if either the channel or the grid position is missing.
	/// </summary>
	public Benchmark getStartBenchmark(int racingChannelId, int gridPosition) {
		return startBenchmarks [racingChannelId] [gridPosition];
	}

	public void addPitInBenchmark(int pitPosition, Benchmark pitBenchmark) {
		pitInBenchmarks.Add(pitPosition, pitBenchmark);
		benchmarks.Add(pitBenchmark.getId(), pitBenchmark);
	}
	
	public Benchmark getPitInBenchmark(int pitPosition) {
		return pitInBenchmarks [pitPosition];
	}

	public void addPitOutBenchmark(int pitPosition, Benchmark pitBenchmark) {
		pitOutBenchmarks.Add(pitPosition, pitBenchmark);
		benchmarks.Add(pitBenchmark.getId(), pitBenchmark);
	}
	
	public Benchmark getPitOutBenchmark(int pitPosition) {
		return pitOutBenchmarks [pitPosition];
	}

	/// <summary>
	/// Must run after every benchmark is added. A link to an id that is not yet registered resolves
	/// to null and is not revisited.
	/// </summary>
	public void setSourceDestinationPointers() {
		IDictionaryEnumerator tmpBenchmarks = benchmarks.GetEnumerator();
		while(tmpBenchmarks.MoveNext()) {
			DictionaryEntry tmpBenchmark = tmpBenchmarks.Entry;
			Benchmark b = (Benchmark) tmpBenchmark.Value;
			b.setSource(getBenchmark(b.getSourceId ()));
			b.setDestination(getBenchmark(b.getDestinationId()));
		}
	}

	public Benchmark getBenchmarkFor(int gridPosition, int pitPosition, int racingLine, double raceProgress, bool pitDone) {
		if (racingLine == 1) {
			if (pitDone) {
				return getPitOutBenchmark (pitPosition);
			} else {
				return getPitInBenchmark (pitPosition);
			}
		}
		
		// Both lookups run before the comparison, so a missing main benchmark throws even when the
		// start benchmark would have been returned.
		Benchmark startBenchmark = getStartBenchmark (racingLine, gridPosition);
		Benchmark mainBenchmark = getMainBenchmark (racingLine);
		
		if (raceProgress < startBenchmark.getEndRaceProgress()) {
			return startBenchmark;
		} else {
			return mainBenchmark;
		}
	}

	/// <summary>
	/// Writes a length-prefixed file: an int holding the payload length, then the payload from
	/// saveData.
	/// </summary>
	public void writeToFile(string outputPath) {
		MessageStruct data = saveData ();
		int len = data.getLength ();
		MessageStruct sendData = new MessageStruct ();
		sendData.writeInt (len);
		sendData.writeBytes (data);

		File.WriteAllBytes (outputPath, sendData.getBytes ());
	}

	/// <summary>
	/// Layout: DRS start and end floats. Then the main, pit-in and pit-out groups each write a
	/// count followed by key and benchmark pairs. The start group writes a channel count, then per
	/// channel its id, a grid count and grid key with benchmark pairs. The DRS values come from
	/// TrackManager.getTrack, which creates and registers a new Track if none exists under this id.
	/// </summary>
	public MessageStruct saveData() {
			MessageStruct data = new MessageStruct ();
			data.writeFloat ((float) TrackManager.getTrack (trackId).getDrsStart ().getValue ());
			data.writeFloat ((float) TrackManager.getTrack (trackId).getDrsEnd ().getValue ());
			
			data.writeInt (mainBenchmarks.Count);
			// Dictionary enumeration order is unspecified. loadData re-keys every entry as it
			// reads it, so the written order does not affect the result.
			IDictionaryEnumerator tmpBenchmarks = mainBenchmarks.GetEnumerator();
			while(tmpBenchmarks.MoveNext()) {
				DictionaryEntry tmpBenchmark = tmpBenchmarks.Entry;
				int key = (int) tmpBenchmark.Key;
				Benchmark b = (Benchmark) tmpBenchmark.Value;
				MessageStruct subData = b.saveData ();
				data.writeInt (key);
				data.writeBytes (subData);
			}
			
			data.writeInt (startBenchmarks.Count);
			tmpBenchmarks = startBenchmarks.GetEnumerator();
			while(tmpBenchmarks.MoveNext()) {
				DictionaryEntry tmpBenchmark = tmpBenchmarks.Entry;
				int outer_key = (int) tmpBenchmark.Key;
				Dictionary<int, Benchmark> tmpB = (Dictionary<int, Benchmark>) tmpBenchmark.Value;
				int size = tmpB.Count;
				data.writeInt (outer_key);
				data.writeInt (size);
				IDictionaryEnumerator tmpInnerBenchmarks = tmpB.GetEnumerator();
				while(tmpInnerBenchmarks.MoveNext()) {
					DictionaryEntry tmpInnerBenchmark = tmpInnerBenchmarks.Entry;
					int inner_key = (int) tmpInnerBenchmark.Key;
					Benchmark b = (Benchmark) tmpInnerBenchmark.Value;
					MessageStruct subData = b.saveData ();
					data.writeInt (inner_key);
					data.writeBytes (subData);
				}
			}
			
			data.writeInt (pitInBenchmarks.Count);
			tmpBenchmarks = pitInBenchmarks.GetEnumerator();
			while(tmpBenchmarks.MoveNext()) {
				DictionaryEntry tmpBenchmark = tmpBenchmarks.Entry;
				int key = (int) tmpBenchmark.Key;
				Benchmark b = (Benchmark) tmpBenchmark.Value;
				MessageStruct subData = b.saveData ();
				data.writeInt (key);
				data.writeBytes (subData);
			}
			
			data.writeInt (pitOutBenchmarks.Count);
			tmpBenchmarks = pitOutBenchmarks.GetEnumerator();
			while(tmpBenchmarks.MoveNext()) {
				DictionaryEntry tmpBenchmark = tmpBenchmarks.Entry;
				int key = (int) tmpBenchmark.Key;
				Benchmark b = (Benchmark) tmpBenchmark.Value;
				MessageStruct subData = b.saveData ();
				data.writeInt (key);
				data.writeBytes (subData);
			}
			
			return data;
	}
	
	/// <summary>
	/// Reads in saveData's order and adds into the existing dictionaries. Loading into an instance
	/// that already holds the same keys or ids therefore throws from Add. The two DRS floats go
	/// into the static fields.
	/// </summary>
	public void loadData(MessageStruct input) {
			drsStart = input.getFloat ();
			drsEnd = input.getFloat ();
			
			int size = input.getInt ();
			for (int idx = 0; idx < size; idx++) {
				int key = input.getInt ();
				Benchmark b = new Benchmark();
				b.loadData(input);
				addMainBenchmark(key, b);
			}
			
			int outer_size = input.getInt ();
			for (int idx = 0; idx < outer_size; idx++) {
				int outer_key = input.getInt ();
				int inner_size = input.getInt();
				for(int i_idx = 0; i_idx < inner_size; i_idx++) {
					int key = input.getInt ();
					Benchmark b = new Benchmark ();
					b.loadData (input);
					addStartBenchmark (outer_key, key, b);
				}
			}
			
			int pitin_size = input.getInt ();
			for (int idx = 0; idx < pitin_size; idx++) {
				int key = input.getInt ();
				Benchmark b = new Benchmark();
				b.loadData(input);
				addPitInBenchmark(key, b);
			}
			
			int pitout_size = input.getInt ();
			for (int idx = 0; idx < pitout_size; idx++) {
				int key = input.getInt ();
				Benchmark b = new Benchmark();
				b.loadData(input);
				addPitOutBenchmark(key, b);
			}
			
			// Links are resolved last, so sources and destinations may refer to benchmarks read in
			// any section.
			setSourceDestinationPointers ();
	}
	
	/// <summary>
	/// Brackets and newlines are added for a group only when it is non-empty. An empty track prints
	/// as Track[mainBenchmarks:, startBenchmarks:, pitInBenchmarks:, pitOutBenchmarks:].
	/// </summary>
	public string toString() {
		string returnString = "Track[mainBenchmarks:";
		if (mainBenchmarks.Count > 0) {
			returnString = returnString + "[\n";
		}
		IDictionaryEnumerator tmpBenchmarks = mainBenchmarks.GetEnumerator();
		while(tmpBenchmarks.MoveNext()) {
			DictionaryEntry tmpBenchmark = tmpBenchmarks.Entry;
			int key = (int) tmpBenchmark.Key;
			Benchmark b = (Benchmark) tmpBenchmark.Value;
			returnString = returnString + "    RL" + key + ": " + b.toString() + "\n";
		}
		if (mainBenchmarks.Count > 0) {
			returnString = returnString + "]";
		}
		
		returnString = returnString + ", startBenchmarks:";
		if (startBenchmarks.Count > 0) {
			returnString = returnString + "[\n";
		}
		tmpBenchmarks = startBenchmarks.GetEnumerator();
		while(tmpBenchmarks.MoveNext()) {
			DictionaryEntry tmpBenchmark = tmpBenchmarks.Entry;
			int outer_key = (int) tmpBenchmark.Key;
			Dictionary<int, Benchmark> tmpB = (Dictionary<int, Benchmark>) tmpBenchmark.Value;
			returnString = returnString + "    RL:" + outer_key + ":";
			if (tmpB.Count > 0) {
				returnString = returnString + "[\n";
			}
			IDictionaryEnumerator tmpInnerBenchmarks = tmpB.GetEnumerator();
			while(tmpInnerBenchmarks.MoveNext()) {
				DictionaryEntry tmpInnerBenchmark = tmpInnerBenchmarks.Entry;
				int inner_key = (int) tmpInnerBenchmark.Key;
				Benchmark b = (Benchmark) tmpInnerBenchmark.Value;
				returnString = returnString + "    Grid:" + inner_key + ": " + b.toString() + "\n";
			}
			if (tmpB.Count > 0) {
				returnString = returnString + "]";
			}
		}
		if (startBenchmarks.Count > 0) {
			returnString = returnString + "]";
		}
		
		returnString = returnString + ", pitInBenchmarks:";
		if (pitInBenchmarks.Count > 0) {
			returnString = returnString + "[\n";
		}
		tmpBenchmarks = pitInBenchmarks.GetEnumerator();
		while(tmpBenchmarks.MoveNext()) {
			DictionaryEntry tmpBenchmark = tmpBenchmarks.Entry;
			int key = (int) tmpBenchmark.Key;
			Benchmark b = (Benchmark) tmpBenchmark.Value;
			returnString = returnString + "    Pit:" + key + ": " + b.toString() + "\n";
		}
		if (pitInBenchmarks.Count > 0) {
			returnString = returnString + "]";
		}
		
		returnString = returnString + ", pitOutBenchmarks:";
		if (pitOutBenchmarks.Count > 0) {
			returnString = returnString + "[\n";
		}
		tmpBenchmarks = pitOutBenchmarks.GetEnumerator();
		while(tmpBenchmarks.MoveNext()) {
			DictionaryEntry tmpBenchmark = tmpBenchmarks.Entry;
			int key = (int) tmpBenchmark.Key;
			Benchmark b = (Benchmark) tmpBenchmark.Value;
			returnString = returnString + "    Pit:" + key + ": " + b.toString() + "\n";
		}
		if (pitOutBenchmarks.Count > 0) {
			returnString = returnString + "]";
		}
		
		returnString = returnString + "]";

		return returnString;
	}
}
