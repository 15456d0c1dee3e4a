/*
 * Base for objects saved as records. Write takes an index from SampleSaveManager, encodes the
 * object's strings and child objects, passes the pair to writer and returns the index. Children
 * are written through the same writer during encoding, so a parent stores only lists of their
 * indices. TemplateRead splits a record back and hands the strings and index lists to the
 * subclass.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

public abstract class PreservableObject : MonoBehaviour {

	SampleCoder.Code TemplateEncode(Action<int, SampleCoder.Code> writer) {
		string[] preservedStrings = PreservedStrings ();
		List<PreservableObject>[] preservedSubjects = PreservedSubjects ();

		// A null array becomes the empty marker, which reads back as a one-item array holding that
		// marker, or as one empty list for subjects.
		SampleCoder.Code preservedStringsEncoded = (preservedStrings != null) ? new SampleCoder.Code (preservedStrings) : SampleCoder.Code.Empty ();
		SampleCoder.Code preservedSubjectsEncoded = (preservedSubjects != null) ? new SampleCoder.Code (
			(from list in preservedSubjects 
				select SampleCoder.Convert.ListIntToString(
					(from p in list 
						select p.Write(writer)
					).ToList()
				)
			).ToArray()
		) : SampleCoder.Code.Empty ();

		return new SampleCoder.Code (preservedStringsEncoded, preservedSubjectsEncoded);
	}

	public void TemplateRead (SampleCoder.Code code) {
		SampleCoder.Code[] splittedCode = code.SplitTypes ();
		SampleCoder.Code preservedStringsEncoded = splittedCode [0];
		SampleCoder.Code preservedSubjectsEncoded = splittedCode [1];

		RestoreStrings (preservedStringsEncoded.Split ());
		
		string[] transformed = preservedSubjectsEncoded.Split ();

		IEnumerable<List<int>> inp = from item in transformed 
			select SampleCoder.Convert.StringToListInt (item);

		RestoreSubjects (inp.ToArray ());
	}

	public int Write(Action<int, SampleCoder.Code> writer) {
		int index = SampleSaveManager.RecordIndex;
		writer (index, TemplateEncode (writer));
		return index;
	}

	protected abstract string[] PreservedStrings ();
	protected abstract void RestoreStrings (string[] stored);
	protected abstract List<PreservableObject>[] PreservedSubjects();
	protected abstract void RestoreSubjects(List<int>[] records);
}
