/*
 * Classifies a stream of location samples as walking or driving and, when driving resumes after a
 * long enough stop, picks the stored sample most likely to be where the car was left. isParking is
 * called once per sample: it writes the coordinates into two circular buffers, updates run-length
 * counters that can switch currState, and on a switch pushes the new state into state0 and the
 * previous one into state1. Entering WLK fixes an "in" window of buffer slots around when walking
 * began; entering DRV later scores those slots against the last samples before driving resumed.
 * All detection state is static and reached through the single instance from getInstance;
 * getCurrLat and getCurrLong read the chosen slot.
 */
using System;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using Microsoft.Win32;
using System.Media;
using Microsoft.WindowsMobile.Status;

namespace GalleDor
{
	class ParkingAlgorithm
	{
		/// <summary>
		/// The ...TIME thresholds for low speed, walk detection, no fix, same place and high speed
		/// are compared with per-call counters, so they count samples; SHUT_DOWN_TIME and
		/// MIN_PARKING_TIME are compared with differences of currTime.
		/// </summary>
		private static int LOW_SPEED_TIME = 18;
		private static int LOW_SPEED = 14;
		private static int WLK_DET2_TIME = 80;
		private static int WLK_DET2_HANGOVER = 50;
		private static int HIGH_SPEED_TIME_THR = 6;
		private static int HIGH_SPEED = 23;
		private static int IN_REGION = 100;
		private static int OUT_REGION = 100;
		private static int IN_REGION_LOOK_AHEAD = 120;
		private static long MIN_PARKING_TIME = 600;
		private static double MAX_DISTANCE = 30;
		private static int NO_FIX_TIME = 300;
		private static int SAME_PLACE_TIME = 400;
		private static int SHUT_DOWN_TIME = 600;
		private static double NEAR = 10;
		private static double EARTH_R = 6371000;
		private static double MAT_COEFF = 2.908882086657216e-08;
		private static double APP_COEFF = 1.6666666666666667E-06;
		private static double APP_COEFF1 = 1E-06;

		/// <summary>
		/// WLK and DRV are the two states; NO_FIX through SHUT_DOWN are stateReason values
		/// recording which rule switched to WLK, and that choice decides where the walking start is
		/// dated.
		/// </summary>
		public static int WLK = 1;
		public static int DRV = 2;
		private static int NO_FIX = 1;
		private static int SLOW_MOVEMENT = 2;
		private static int SLOW_MOVEMENT2 = 3;
		private static int SAME_PLACE = 4;
		private static int SHUT_DOWN = 5;
		private static long DAY_CHANGE = 86400;
		
		public  static int currState = DRV;
		private static long prevTime = 0;
		private static int prevFix = 0;
		private static int prevLat = 0;
		private static int prevLong = 0;
		private static int wlkDet2Hangover = 0;
		private static int wlkDet2Ctr = 0;
		private static int noFixCtr = 0;
		private static int highSpeedCtr = 0;
		private static int lowSpeedCtr = 0;
		private static int prevState = DRV;
		private static long lastOnIndexTime = 0;
		private static long lastFixIndexTime = 0;
		private static int lastOnIndex = 0;
		private static int stateReason = 0;
		private static int lastFix = 0;
		private static int lastFixIndex = 0;
		private static long lastFixTime = 0;
		private static int inStart = 0;
		private static int outStart = 0;
		private static int inStop = 0;
		private static int outStop = 0;
		private static int LastSamePlaceCandidate = 0;
		private static int LastSamePlace = 0;
		private static long LastSamePlaceTimeCandidate = 0;
		private static long LastSamePlaceTime = 0;
		private static int CurrFixCalc = 0;
		private static int LastFixCalc = 0;
		private static int SamePlaceCtr = 0;

		/// <summary>
		/// Size of each coordinate buffer; currentPoint is the slot of the latest sample and wraps
		/// to 0 on reaching numPoints.
		/// </summary>
		private static int numPoints = 60 * 60 * 24;
		private static int currentPoint = 0;

		/// <summary>
		/// A state together with the time and buffer slot at which it began.
		/// </summary>
		private class StateDline
		{
			public int state;
			public long time;
			public int index;

			public StateDline()
			{
			}

			public StateDline(int state, long time, int index)
			{
				this.state = state;
				this.time = time;
				this.index = index;
			}

			public int getState()
			{
				return state;
			}

			public void setState(int state)
			{
				this.state = state;
			}

			public long getTime()
			{
				return time;
			}


			public void setTime(long time)
			{
				this.time = time;
			}


			public int getIndex()
			{
				return index;
			}


			public void setIndex(int index)
			{
				this.index = index;
			}
		}

		private static ParkingAlgorithm.StateDline state0;
		private static ParkingAlgorithm.StateDline state1;

		/// <summary>
		/// True only during the isParking call in which the state changed.
		/// </summary>
		public bool StateChangeFlag = false;
		public int StateExport = DRV;
		public int bestInIx = 0;
		public static int[] latVecRad;
		public static int[] longVecRad;

		private static ParkingAlgorithm instance = null;
		private static int NoFixDetected = 0;
		private static long DayChangeCompensate = 0;
		private static long LastInTime = 0;

		/// <summary>
		/// Private so the buffers are allocated once, through getInstance, and shared through the
		/// static fields.
		/// </summary>
		private ParkingAlgorithm()
		{
			latVecRad = new int[numPoints];
			longVecRad = new int[numPoints];
			state0 = new StateDline();
			state1 = new StateDline();
		}

		public static ParkingAlgorithm getInstance()
		{
			if (instance == null)
			{
				instance = new ParkingAlgorithm();
			}
			return instance;
		}

		/// <summary>
		/// Restores every threshold and counter to its starting value; the loop zeroes only slots 0
		/// to 440 (IN_REGION_LOOK_AHEAD*2 + IN_REGION*2), so later slots keep old coordinates.
		/// getInstance must have run first because the buffers are allocated there.
		/// </summary>
		public void DebugInit()
		{
			LOW_SPEED_TIME = 18;
			LOW_SPEED = 14;
			WLK_DET2_TIME = 80;
			WLK_DET2_HANGOVER = 50;
			HIGH_SPEED_TIME_THR = 6;
			HIGH_SPEED = 23;
			IN_REGION = 100;
			OUT_REGION = 100;
			IN_REGION_LOOK_AHEAD = 120;
			MIN_PARKING_TIME = 600;
			MAX_DISTANCE = 30;
			NO_FIX_TIME = 300;
			SAME_PLACE_TIME = 400;
			SHUT_DOWN_TIME =600 ;
			NEAR = 10;

			EARTH_R = 6371000;
			WLK = 1;
			DRV = 2;
			NO_FIX = 1;
			SLOW_MOVEMENT = 2;
			SLOW_MOVEMENT2 = 3;
			SAME_PLACE = 4;
			SHUT_DOWN = 5;
			currState = DRV;
			prevTime = 0;
			prevFix = 0;
			prevLat = 0;
			prevLong = 0;
			wlkDet2Hangover = 0;
			wlkDet2Ctr = 0;
			noFixCtr = 0;
			highSpeedCtr = 0;
			lowSpeedCtr = 0;
			prevState = DRV;
			lastOnIndexTime = 0;
			lastFixIndexTime = 0;
			lastOnIndex = 0;
			stateReason = 0;
			lastFix = 0;
			lastFixIndex = 0;
			lastFixTime = 0;
			inStart = 0;
			outStart = 0;
			inStop = 0;
			outStop = 0;
			LastSamePlaceCandidate = 0;
			LastSamePlace = 0;
			LastSamePlaceTimeCandidate = 0;
			LastSamePlaceTime = 0;
			CurrFixCalc = 0;
			LastFixCalc = 0;
			SamePlaceCtr = 0;
			numPoints = 60 * 60 * 24;
			currentPoint = 0;
			NoFixDetected = 0;

			// arrays are initialized to zero
			for (int i = 0; i <= IN_REGION_LOOK_AHEAD * 2 + IN_REGION * 2; i++)
			{
				latVecRad[i] = 0;
				longVecRad[i] = 0;
			}

			DayChangeCompensate = 0;
			LastInTime = 0;
		}

		public Int64 CorrelationTime = 0;

		/// <summary>
		/// Takes one sample, where currFix 0 means no fix. Returns true only on the call where the
		/// state turns to DRV, the stop lasted longer than MIN_PARKING_TIME and a nearby point was
		/// found; bestInIx is set in that case.
		/// </summary>
		public bool isParking(int currLat, int currLong, long currTime, int InSpeed, int currFix)
		{
			// ~~ general initializations
			double speedKph = 0;
			double calcSpeedKph = 0;
			double distance = 0;
			long fixTimeElapsed = 0;

			CurrFixCalc = 0;

			double BestDistance = 1000000;
			bool isParking = false;

            int inNumOfPoints;
			int[] points_in_rad1;

			// some initializations of running indexes
			int nInTimeCnt = 0, tmpInTimeCnt = 0;
			int tmpInOffset = 0, localWeight = 0;

			int nOutTimeCnt = 0, tmpOutTimeCnt = 0;

			StateChangeFlag = false;

			// Incrementing before storing means the first call after a reset writes slot 1. Every
			// call stores a sample, fix or not, so a slot number counts calls.
			currentPoint++;
			if (currentPoint == numPoints)
			{
				currentPoint = 0;
			}
			int M = currentPoint;
						
			// first update the data-bases
			latVecRad[M] = currLat;
			longVecRad[M] = currLong;	

			// Example: InSpeed 1,400,000 gives 14, which equals LOW_SPEED and therefore does not
			// count as slow below.
			speedKph = (double)InSpeed / 100000;

			if (currFix != 0)
			{
				// Times that drop by more than 2 are taken as a day rollover. Example: LastInTime
				// 86390 and a new time of 5 gives 5 < 86388, so the offset becomes 86400 and this
				// and later times are shifted by it, here to 86405.
				currTime = currTime + DayChangeCompensate;

				if (currTime < LastInTime - 2)
				{
					DayChangeCompensate = DayChangeCompensate + DAY_CHANGE;
					currTime = currTime + DAY_CHANGE;
				}

				LastInTime = currTime; 
			}
			
			// Skips the first sample after a reset and slots 0 and 1 after each wrap, so prevLat,
			// prevLong and prevTime are set before anything is compared with them.
			if (M > 1)
			{
				//  ~~ NO_FIX ~~
				if (currFix == 0)
				{
					noFixCtr++;
				}
				else
				{
					noFixCtr = 0;
					lastFix = M;
					lastFixTime = currTime;
				}

				// Equality fires once per run of missing fixes, at the 300th consecutive call; the
				// counter keeps rising after that without firing again.
				if (noFixCtr == NO_FIX_TIME)
				{
					NoFixDetected = 1;

					lastFixIndex = lastFix;
					lastFixIndexTime = lastFixTime;
					currState = WLK;
					stateReason = NO_FIX;
				}

				// ~~ SHUT_DOWN ~~
				if ((currTime - prevTime) > SHUT_DOWN_TIME)
				{
					// A gap above SHUT_DOWN_TIME since the last stored time dates walking from the
					// previous slot and its time.
					currState = WLK;
					stateReason = SHUT_DOWN;
					lastOnIndex = M - 1;
					lastOnIndexTime = prevTime;
				}

				if ((currFix != 0) && (prevFix != 0))
				{
					// ~~ compute speed ~~
					distance = Distance(prevLat, prevLong, currLat, currLong);
					fixTimeElapsed = currTime - prevTime;
					if (fixTimeElapsed > 0)
					{
						calcSpeedKph = distance / fixTimeElapsed * 3.6;
					}
					else
					{
						calcSpeedKph = 0;
					}

					// Reported and computed speeds must lie within a factor of 1.5 of each other.
					// Example: reported 30 and computed 18 gives 30 > 27, so the sample cannot
					// count toward DRV. A zero elapsed time gives a computed speed of 0, which
					// fails for any positive reported speed.
					CurrFixCalc = 1;
					if ((speedKph > calcSpeedKph * 1.5) || (calcSpeedKph > speedKph * 1.5))
					{
						CurrFixCalc = 0;
					}

					// ~~ SLOW_MOVEMENT ~~
					if ((speedKph < LOW_SPEED) && (speedKph > 0))
					{
						// Counts consecutive samples with 0 < speed < LOW_SPEED; the 18th switches
						// to WLK and restarts the count.
						lowSpeedCtr++;
					}
					else
					{
						lowSpeedCtr = 0;
					}

					if (lowSpeedCtr == LOW_SPEED_TIME)
					{
						currState = WLK;
						lowSpeedCtr = 0;
						stateReason = SLOW_MOVEMENT;
					}

					// ~~ WLK_DET2 or SLOW_MOVEMENT2 ~~
					if (speedKph < LOW_SPEED)
					{
						// wlkDet2Ctr counts samples below LOW_SPEED, zero included, while
						// wlkDet2Hangover counts zero-speed samples since it was last cleared.
						// Reaching 50 clears both, so a long standstill alone never reaches the 80
						// needed for SLOW_MOVEMENT2.
						wlkDet2Ctr++;
						if (speedKph > 0)
						{
							wlkDet2Hangover = 0;
						}
					}
					else
					{
						wlkDet2Ctr = 0;
					}

					if (speedKph == 0)
					{
						wlkDet2Hangover++;
						if (wlkDet2Hangover == WLK_DET2_HANGOVER)
						{
							wlkDet2Ctr = 0;
							wlkDet2Hangover = 0;
						}
					}
					
					if (wlkDet2Ctr == WLK_DET2_TIME)
					{
						currState = WLK;
						stateReason = SLOW_MOVEMENT2;
						wlkDet2Ctr = 0;
					}

					// ~~ SAME_PLACE ~~
					if (speedKph < LOW_SPEED)
					{
						// The candidate is the last sample at or above LOW_SPEED, so after 400
						// slow samples walking is dated from where the slowdown began.
						SamePlaceCtr++;
					}
					else
					{
						LastSamePlaceCandidate = M;
						LastSamePlaceTimeCandidate = currTime;
						SamePlaceCtr = 0;
					}

					if (SamePlaceCtr == SAME_PLACE_TIME)
					{
						currState = WLK;
						LastSamePlace = LastSamePlaceCandidate;
						LastSamePlaceTime = LastSamePlaceTimeCandidate;
						stateReason = SAME_PLACE;
						SamePlaceCtr = 0;
					}

					// ~~ DRV ~~
					if ((speedKph > HIGH_SPEED) && (CurrFixCalc == 1))
					{
						// DRV needs 6 consecutive samples above HIGH_SPEED that also pass the
						// speed cross-check.
						highSpeedCtr++;
					}
					else
					{
						highSpeedCtr = 0;
					}

					if (highSpeedCtr == HIGH_SPEED_TIME_THR)
					{
						currState = DRV;
						highSpeedCtr = 0;
					}
				}
				else
				{
					// A missing fix in either of the two samples breaks both consecutive runs.
					highSpeedCtr = 0;
					lowSpeedCtr = 0;
				}
			}

			// ~~~~~~~~~~~~~~~ FIRST PART END ~~~~~~~~~~~~~~~~~~~~~~~~~~~ //
			// 
			// ~~~~~~~~~~~~~~~ STATE CHANGE ~~~~~~~~~~~~~~~~~~~~~~~~~~~~ //

			if (currState != prevState)
			{
				// move previous state to state 1
				StateChangeFlag = true;
				// state1 ends up holding the state just left, which on a switch to DRV is the WLK
				// entry.
				state1.state = state0.state;
				state1.time = state0.time;
				state1.index = state0.index;
				state0.state = currState;
				state0.time = currTime;
				state0.index = M;

				if (currState == WLK)
				{
					if (stateReason == NO_FIX)
					{
						// Each reason dates the walking start from its own remembered slot and
						// time rather than from the current one.
						state0.time = lastFixIndexTime;
						state0.index = lastFixIndex;
					}
					else if (stateReason == SHUT_DOWN)
					{
						state0.time = lastOnIndexTime;
						state0.index = lastOnIndex;
					}
					else if (stateReason == SAME_PLACE)
					{
						state0.time = LastSamePlaceTime;
						// Shifted by IN_REGION/2. Example: a candidate in slot 1000 gives index
						// 1050 and an in window of 950 to 1170.
						state0.index = LastSamePlace + IN_REGION / 2;
					}
					else
					{
						state0.time = currTime;
						state0.index = M;
					}

					if (state0.index > IN_REGION)
					{
						// Example: index 500 gives slots 400 to 620, 221 points. inStop can lie
						// ahead of M; those slots are filled by the time DRV is reached.
						inStart = state0.index - IN_REGION;
						inStop = state0.index + IN_REGION_LOOK_AHEAD;
					}
					else
					{
						inStart = 1;
						inStop = state0.index + IN_REGION_LOOK_AHEAD;
					}
				}

				if (currState == DRV)
				{
					// state1.time != 0 excludes the initial default state, so a parking point is
					// searched only after a real WLK entry that lasted more than MIN_PARKING_TIME.
					if ((state0.time - state1.time) > MIN_PARKING_TIME && state1.time != 0)
					{
						if (M > OUT_REGION)
						{
							outStart = M - OUT_REGION;
							outStop = M;
						}
						else
						{
							outStart = 1;
							outStop = M;
						}
						
						// stateReason still holds the reason for the WLK entry, since switching to
						// DRV leaves it unchanged. After a shutdown, overlapping windows are split
						// around lastOnIndex.
						if (outStart < inStop && stateReason == SHUT_DOWN)
						{
							outStart = lastOnIndex + 1;
							inStop = lastOnIndex - 1;
						}

						inNumOfPoints = inStop - inStart + 1;

						// gmat computation
						int[] gmat = new int[inNumOfPoints];
						DateTime dt1 = DateTime.Now;
						
						// For each in-window point, counts the in-window points within NEAR of it.
						// This is quadratic: 221 points mean 48,841 Distance calls. A latitude of
						// 0 marks an empty slot and scores nothing.
						for (tmpInTimeCnt = 0; tmpInTimeCnt < inNumOfPoints; tmpInTimeCnt++)
						{
							localWeight = 0;
							for (tmpInOffset = 0; tmpInOffset < inNumOfPoints; tmpInOffset++)
							{
								// The modulo maps window slots past the end of the buffer back to
								// its start.
								nInTimeCnt = (inStart + tmpInTimeCnt) % numPoints;
								if (nInTimeCnt > numPoints)
								{
									nInTimeCnt = 0;
								}

								int nInOffsetCnt = (inStart + tmpInOffset) % numPoints;
								if (nInOffsetCnt > numPoints)
								{
									nInOffsetCnt = 0;
								}

								distance = Distance(latVecRad[nInTimeCnt], longVecRad[nInTimeCnt], 
									latVecRad[nInOffsetCnt], longVecRad[nInOffsetCnt]);

								if (distance < NEAR && latVecRad[nInTimeCnt] != 0)
								{
									localWeight++;
								}
							}

							gmat[tmpInTimeCnt] = localWeight;
						}

						// hmat computation
						int[] hmat = new int[inNumOfPoints];

						// Adds, for each in-window point, a count of the out-window samples near
						// it, and tracks the smallest distance between any nonempty pair as
						// BestDistance.
						for (tmpInTimeCnt = 0; tmpInTimeCnt < inNumOfPoints; tmpInTimeCnt++) // i
						{
							localWeight = 0;
							int outNumOfPoints = outStop - outStart + 1;
							for (tmpOutTimeCnt = 0; tmpOutTimeCnt < outNumOfPoints; tmpOutTimeCnt++) // j
							{
								nInTimeCnt = (inStart + tmpInTimeCnt) % numPoints;
								if (nInTimeCnt > numPoints)
								{
									nInTimeCnt = 0;
								}

								nOutTimeCnt = (outStart + tmpOutTimeCnt) % numPoints;
								if (nOutTimeCnt > numPoints)
								{
									nOutTimeCnt = 0;
								}

								if (latVecRad[nInTimeCnt] != 0 && latVecRad[nOutTimeCnt] != 0)
								{
									distance = Distance(latVecRad[nInTimeCnt], longVecRad[nInTimeCnt],
										latVecRad[nOutTimeCnt], longVecRad[nOutTimeCnt]);
									if (distance < BestDistance)
									{
										BestDistance = distance;
									}
								}

								if (distance < NEAR && latVecRad[nInTimeCnt] != 0)
								{
									localWeight++;
								}
							}

							hmat[tmpInTimeCnt] = localWeight;
						}

						// calc new mat
						points_in_rad1 = new int[inNumOfPoints];

						int nMaxWeight = 0;
						int nMaxIndex = 0;
						// The strict comparison keeps the first maximum; if every score is 0 the
						// first slot of the window, inStart, is chosen.
						for (tmpInTimeCnt = 0; tmpInTimeCnt < inNumOfPoints; tmpInTimeCnt++)
						{
							points_in_rad1[tmpInTimeCnt] = gmat[tmpInTimeCnt] + hmat[tmpInTimeCnt];

							if (points_in_rad1[tmpInTimeCnt] > nMaxWeight)
							{
								nMaxWeight = points_in_rad1[tmpInTimeCnt];
								nMaxIndex = tmpInTimeCnt;
							}
						}					

						DateTime dt2 = DateTime.Now;
						// Ticks are 100 ns, so dividing by TicksPerSecond gives whole seconds.
						CorrelationTime = (dt2.Ticks - dt1.Ticks) / TimeSpan.TicksPerSecond;

						// Requires some in-window point within MAX_DISTANCE of the out window;
						// bestInIx turns the window offset back into a buffer slot.
						if (BestDistance < MAX_DISTANCE)
						{
							bestInIx = (nMaxIndex + inStart) % numPoints;
							isParking = true;
						}

					}
				}
			}

			if (currFix == 0)
			{
				// Without a fix the high-speed run decays by one instead of restarting.
				if (highSpeedCtr > 0)
				{
					highSpeedCtr--;
				}
				else
				{
					highSpeedCtr = 0;
				}
			}

			prevFix = currFix;
			// prevFix takes any value, but the previous coordinates and time change only when
			// currFix is exactly 1, so speed and the shutdown gap are measured from the last such
			// sample.
			if (currFix == 1)
			{
				prevLat = currLat;
				prevLong = currLong;
				prevTime = currTime;
			}

			prevState = currState;
			StateExport = currState;
            return isParking;
		}

		/// <summary>
		/// Scales the two coordinate differences, shrinks the longitude term by the cosine of a
		/// scaled lat1, and returns the Euclidean length times a fixed factor; NEAR and
		/// MAX_DISTANCE are compared with this value.
		/// </summary>
		public double Distance(int lat1, int long1, int lat2, int long2)
		{
		   double diffLat = 69.1 * (lat2 - lat1);
		   double diffLong = 69.1 * (long2 - long1) * Math.Cos(lat1/ 57.3 * APP_COEFF1);
		   double diffMat = Math.Sqrt(diffLat * diffLat + diffLong * diffLong) * 1609.344 * APP_COEFF1;
		   return diffMat;
		}

		/// <summary>
		/// Same formula as Distance, with APP_COEFF as the scale instead of APP_COEFF1.
		/// </summary>
		public double MatDistance(int lat1, int long1, int lat2, int long2)
		{

			double diffLat = 69.1 * (lat2 - lat1);
			double diffLong = 69.1 * (long2 - long1) * Math.Cos(lat1 / 57.3 * APP_COEFF);
			double diffMat = Math.Sqrt(diffLat * diffLat + diffLong * diffLong) * 1609.344 * APP_COEFF;
			return diffMat;
		}

		/// <summary>
		/// Truncated power series for arccos, pi/2 - x - x^3/6 - 3x^5/40 - 15x^7/336; its error
		/// grows as |x| nears 1.
		/// </summary>
		private double arccos(double x)
		{
			return Math.PI / 2 - x - (Math.Pow(x, 3) / 6) - (3 * Math.Pow(x, 5) / 40) - (15 * Math.Pow(x, 7) / 336);
		}

        private int Loc2Mat(double val)
        {
			double valAbs = Math.Abs(val);
			// Example: 32,500,000 gives a whole part of 32, and the remainder 3250 - 3200 = 50
			// becomes 50/100*60 = 30, so valDeg is 3230. The next line then gives 32*600000 +
			// 30*10000 = 19,500,000. The original sign is restored at the end.
			double valDeg = (int)(valAbs / 1E6) * 100 + ((valAbs / 10000) - (int)(valAbs / 1E6) * 100) / 100 * 60;
			double matVal = (int)((valDeg - (int)(valDeg)) * 10000) + ((int)(valDeg / 100)) * 10000 * 60 + ((int)(valDeg) - (int)((valDeg / 100)) * 100) * 10000;

			if (val < 0)
			{
				matVal = -matVal;
			}

			return (int)matVal;
        }
		public static void main(String[] args)
		{
		}
		public void alg_exit()
		{
		}

		/// <summary>
		/// Returns the slot chosen by the last isParking call that returned true.
		/// </summary>
		public int getCurrLat()
		{
			return (latVecRad[bestInIx]);
		}

		public int getCurrLong()
		{
			return (longVecRad[bestInIx]);
		}
	}  // end parking algorithm
}
