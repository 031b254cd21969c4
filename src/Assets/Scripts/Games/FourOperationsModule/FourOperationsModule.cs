/*
 * Builds ten distinct arithmetic questions for a chosen difficulty, then presents one at a time as
 * digit images above three answer cards. OutOfQuestions has to run before SwicthTopic, which lays
 * out the expression and cards and starts PlaySound. That coroutine reveals each part in step with
 * its voice clip, slides the cards up, raises ReadyGo with the card centres and only then unlocks
 * answering. OnGUI redraws the shared layout every frame and sends a mouse-up on a card to Answer,
 * which raises MatchSuccess once and shows a tick or cross over that card.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
public class FourOperationsModule : MonoBehaviour {
	CHScreen screen = new CHScreen();
	bool chinese = true;
	List<Question> Questions;
	int topicIndex;
	
	public event Action<bool> MatchSuccess;
	public event Action<Vector2[]> ReadyGo;
	
	CHResources gameRes;
	public CHResources GameRes {
		get {return this.gameRes;}
		set{this.gameRes = value; }
	}
	public bool Chinese {
		get {return chinese;}
		set{ chinese = value; }
	}
	
	ImagePosition[] topic;
	Rect topicGroup;
	float topicWidth;
	Texture optionBg;
	List<ImagePosition[]> options;
	/// <summary>
	/// Vertical offset of each card in canvas units. SwicthTopic sets each to 512, which puts a
	/// card's top at the canvas bottom, and PlaySound eases each one to 0.
	/// </summary>
	List<float> optionOffsets;
	Texture resultTex;
	Rect resultRect;
	/// <summary>
	/// While true, Answer ignores input. SwicthTopic and Answer set it, and only the last card's
	/// easing callback in PlaySound clears it.
	/// </summary>
	bool animaHide;
	void OnGUI() {
		// Nothing is laid out until SwicthTopic runs, and OutOfQuestions clears topic so the
		// previous question disappears.
		if(topic == null) return;
		GUI.depth = 11;
		screen.Recalc();
		// The expression is centred horizontally at canvas y 550. Glyph rects are relative to this
		// group.
		topicGroup = screen.CanvasRect((screen.Width-topicWidth)/2,550,topicWidth, 320);
		GUI.BeginGroup(this.topicGroup);
		for(int j=0;j<topic.Length;j++){
			// Glyphs stay hidden until PlaySound sets Show on them one part at a time.
			if(topic[j].Show) GUI.DrawTexture(screen.CanvasRect(topic[j].Position), topic[j].Image);
		}
		GUI.EndGroup();
		for(int i=0;i<3;i++){
			// The three cards sit side by side as a centred block, each starting 512 above the
			// canvas bottom plus its animated offset.
			GUI.BeginGroup(screen.CanvasRect((screen.Width-optionBg.width*3)/2+optionBg.width*i,screen.Height-512+optionOffsets[i],optionBg.width,optionBg.height));
			GUI.DrawTexture(screen.CanvasRect(0,0,optionBg.width,optionBg.height),this.optionBg);
			for(int j=0;j<options[i].Length;j++){
				GUI.DrawTexture(screen.CanvasRect(options[i][j].Position),options[i][j].Image);
			}
			if(Event.current.type == EventType.MouseUp){
				// The test uses the group's local origin, so the background rect matches the card
				// wherever the offset currently places it.
				if(screen.CanvasRect(0,0,optionBg.width,optionBg.height).Contains(Event.current.mousePosition)){
					this.Answer(i);
				}
			}
			GUI.EndGroup();
		}
		if(this.resultTex) {
			GUI.DrawTexture(screen.CanvasRect(resultRect),resultTex);
		}
	}
	
	/// <summary>
	/// Only the first call after PlaySound unlocks counts. It compares the chosen card's value with
	/// Result and centres a 512-square mark on that card's column. Example: with a 600-wide card on
	/// a 2048-wide canvas, j = 1 gives x = 124 + 600 + 44 = 768.
	/// </summary>
	public void  Answer(int j) {
		if(!animaHide){
			animaHide = true;
			bool correct = Questions[topicIndex].Options[j] == Questions[topicIndex].Result;
			MatchSuccess(correct);
			resultTex = correct? gameRes.GetTexture("tick"): gameRes.GetTexture("cross");
			resultRect = new Rect((screen.Width-optionBg.width*3)/2+optionBg.width*j+(optionBg.width-512)/2f, screen.Height - 512, 512, 512);
		}
	}
	public void SwicthTopic(int topicIndex) {
		// Locks answering and removes the previous mark until the new reveal finishes.
		animaHide = true;
		resultTex = null;
		this.topicIndex = topicIndex;
		string left = Questions[topicIndex].LeftOperand.ToString();
		string right = Questions[topicIndex].RightOperand.ToString();
		int realLen = (left+right).Length;
		//题干的每个文字图片
		topic = new ImagePosition[realLen+3];
		int index = 0;
		for(int i=0;i<left.Length;i++){
			Texture tex = gameRes.GetTexture(left[i].ToString());
			topic[index] = new ImagePosition();
			topic[index].Image = tex;
			topic[index].Position = new Rect(index==0?0:topic[index-1].Position.xMax,0, tex.width*1.25f, tex.height*1.25f);
			index++;
		}
		Texture signTex = gameRes.GetTexture(Questions[topicIndex].Sign.ToString());
		topic[index] = new ImagePosition();
		topic[index].Image = signTex;
		topic[index].Position = new Rect(topic[index-1].Position.xMax,0, signTex.width*1.25f, signTex.height*1.25f);
		index++;
		for(int i=0;i<right.Length;i++){
			Texture tex = gameRes.GetTexture(right[i].ToString());
			topic[index] = new ImagePosition();
			topic[index].Image = tex;
			topic[index].Position = new Rect(topic[index-1].Position.xMax,0, tex.width*1.25f, tex.height*1.25f);
			index++;
		}
		Texture equalTex = gameRes.GetTexture("Equal");
		topic[index] = new ImagePosition();
		topic[index].Image = equalTex;
		topic[index].Position = new Rect(topic[index-1].Position.xMax,0, equalTex.width*1.25f, equalTex.height*1.25f);
		index++;
		Texture questionTex = gameRes.GetTexture("Question");
		topic[index] = new ImagePosition();
		topic[index].Image = questionTex;
		topic[index].Position = new Rect(topic[index-1].Position.xMax,0, questionTex.width*1.25f, questionTex.height*1.25f);
		
		// This width is what OnGUI centres the expression group with.
		topicWidth = topic[index].Position.xMax-50;
		
		//选项的背景和图片
		string resultStr = Questions[topicIndex].Result.ToString();
		int resultLen = resultStr.Length;
		// Digit scale on the cards: four-digit results shrink to 0.75 and one-digit results grow
		// to 1.25. Results of one or two digits use background B1, longer ones B3.
		float temp = 1;
		if(resultLen == 4){ //9999
			temp = 0.75f;
			optionBg = gameRes.GetTexture("B3");
		}else if(resultLen == 3){ //999
			optionBg = gameRes.GetTexture("B3");
		}else if(resultLen == 2){ //99
			optionBg = gameRes.GetTexture("B1");
		} else{ //8
			temp = 1.25f;
			optionBg = gameRes.GetTexture("B1");
		}
		
		options = new List<ImagePosition[]>(3);
		// Every card restarts below the canvas for the slide-in.
		optionOffsets = new List<float>(){512,512,512};
		for(int i=0; i<3;i++) {
			string optionStr = Questions[topicIndex].Options[i].ToString();
			ImagePosition[] imagePostions = new ImagePosition[resultLen];
			for(int j=0; j<resultLen;j++) {
				Texture tex = this.gameRes.GetTexture(optionStr[j].ToString());
				imagePostions[j] = new ImagePosition();
				imagePostions[j].Image = tex;
				// Each digit is vertically centred on the card and butts against the previous
				// digit.
				imagePostions[j].Position = new Rect(j==0?0:imagePostions[j-1].Position.xMax,(optionBg.height-tex.height*temp)/2,tex.width*temp,tex.height*temp);
			}
			
			// Half of the unused card width is added to every digit, which centres the number
			// horizontally.
			float gap = optionBg.width - imagePostions[resultLen-1].Position.xMax;
			for(int j=0; j<resultLen;j++){
				imagePostions[j].Position.x += gap/2; 
			}
			options.Add(imagePostions);
		}	
		// Started by name so that OutOfQuestions can stop it by name.
		StartCoroutine("PlaySound");	
	}
	/// <summary>
	/// Walks tempIndex through topic in the same order SwicthTopic filled it, revealing each part
	/// before its clip plays and waiting for the clip's length. Clips are named by the printed
	/// value under the language folder, e.g. sound/47 for a left operand of 47, or by the
	/// operator's enum name.
	/// </summary>
	IEnumerator PlaySound(){
		int tempIndex = 0;
		for(int m =0; m<this.Questions[topicIndex].LeftOperand.ToString().Length; m++, tempIndex++){
			this.topic[tempIndex].Show = true;
		}
		string resDir = chinese?"sound/":"english/";
		AudioClip audioClip = gameRes.GetObject<AudioClip>(resDir+Questions[topicIndex].LeftOperand);
		SoundPlayer.Player.PlayOneShot(audioClip, false);
		yield return new WaitForSeconds(audioClip.length);
		topic[tempIndex++].Show = true;
		audioClip = gameRes.GetObject<AudioClip>(resDir+Questions[topicIndex].Sign);
		SoundPlayer.Player.PlayOneShot(audioClip, false);
		yield return new WaitForSeconds(audioClip.length);
		for(int m = 0; m<this.Questions[topicIndex].RightOperand.ToString().Length; m++, tempIndex++){
			this.topic[tempIndex].Show = true;
		}
		audioClip = gameRes.GetObject<AudioClip>(resDir+Questions[topicIndex].RightOperand);
		SoundPlayer.Player.PlayOneShot(audioClip, false);
		yield return new WaitForSeconds(audioClip.length);
		topic[tempIndex++].Show = true;
		audioClip = gameRes.GetObject<AudioClip>(resDir+"Equal");
		SoundPlayer.Player.PlayOneShot(audioClip, false);
		yield return new WaitForSeconds(audioClip.length);
		this.topic[tempIndex].Show = true;
		audioClip = gameRes.GetObject<AudioClip>(resDir+"Question");
		SoundPlayer.Player.PlayOneShot(audioClip, false);
		
		// The question mark drops 30 units into place while the cards rise.
		EvaluateAnimation.StartEasing(EaseType.elastic, this.topic[topic.Length-1].Position.y-30, this.topic[topic.Length-1].Position.y, 0.02f, delegate(float value){this.topic[topic.Length-1].Position.y = value;});
		// The cards ease up in turn, 0.2 s apart.
		EvaluateAnimation.StartEasing(EaseType.easeInOutQuart, this.optionOffsets[0], 0, 0.04f, delegate(float value){ optionOffsets[0] = value;});
		yield return new WaitForSeconds(0.2f);
		EvaluateAnimation.StartEasing(EaseType.easeInOutQuart, this.optionOffsets[1], 0, 0.04f, delegate(float value){ optionOffsets[1] = value;});
		yield return new WaitForSeconds(0.2f);
		EvaluateAnimation.StartEasing(EaseType.easeInOutQuart, this.optionOffsets[2], 0, 0.04f, delegate(float value){ optionOffsets[2] = value;}
		,delegate{
			Vector2[] targets = new Vector2[]{screen.CanvasRect((screen.Width-optionBg.width*3)/2, screen.Height-400, optionBg.width, optionBg.height).center,
				screen.CanvasRect((screen.Width-optionBg.width*3)/2+optionBg.width, screen.Height-400, optionBg.width, optionBg.height).center,
				screen.CanvasRect((screen.Width-optionBg.width*3)/2+optionBg.width*2, screen.Height-400, optionBg.width, optionBg.height).center
				
			};
			ReadyGo(targets);
			animaHide = false;
		});
	}
	
	/// <summary>
	/// Difficulty 0 allows plus and minus up to 10, 1 allows all four operators up to 10, 2 up to
	/// 20, and any other value up to 100. It stops a running reveal, hides the current topic and
	/// returns the bilingual label.
	/// </summary>
	public string OutOfQuestions(int difficulty) {
		StopCoroutine("PlaySound");
		topic = null;
		Questions = new List<Question>(10);
		int MaxOperand;
		List<Operator> operators;
		string info;
		if(difficulty == 0){
			MaxOperand = 10;
			operators = new List<Operator>{Operator.Plus, Operator.Minus};
			info = "1到10的加减\n1 to 10 of addition and subtraction";
		}else if (difficulty == 1){
			MaxOperand = 10;
			operators = new List<Operator>{Operator.Plus, Operator.Minus, Operator.Multiple, Operator.Division};
			info = "1到10的加减乘除\n1 to 10 of arithmetic operations";
		}else if (difficulty == 2){
			MaxOperand = 20;
			operators = new List<Operator>{Operator.Plus, Operator.Minus, Operator.Multiple, Operator.Division};
			info = "1到20的加减乘除\n1 to 20 of arithmetic operations";
		}else {
			MaxOperand = 100;
			operators = new List<Operator>{Operator.Plus, Operator.Minus, Operator.Multiple, Operator.Division};
			info = "1到100的加减乘除\n1 to 100 of arithmetic operations";
		}
		OutOfQuestions(operators, MaxOperand);
		return info;
	}
	
	void OutOfQuestions(List<Operator> operators, int maxOperand) {
		// Draws until ten distinct questions exist. Contains uses Question.Equals, so a repeat of
		// the same operands and sign is dropped.
		while(Questions.Count < 10){
			Question question = GenerateQuestion(operators[UnityEngine.Random.Range(0,operators.Count)],maxOperand);
			if(!Questions.Contains(question)){
				Questions.Add(question);
			}
		}
	}
	
	/// <summary>
	/// Random.Range with int arguments excludes its maximum, so operands run from 1 to
	/// maxOperand-1.
	/// </summary>
	Question GenerateQuestion(Operator op, int maxOperand) {
		Question question = new Question();
		question.Sign = op;
		switch (op) {
		case Operator.Plus:
			question.LeftOperand = UnityEngine.Random.Range(1, maxOperand);
			question.RightOperand = UnityEngine.Random.Range(1 ,maxOperand);
			question.Result = question.LeftOperand + question.RightOperand;
			break;
		case Operator.Minus:
			question.LeftOperand = UnityEngine.Random.Range(1, maxOperand);
			question.RightOperand = UnityEngine.Random.Range(1, maxOperand);
			// The larger operand goes left, so a result is never negative. Equal operands give 0.
			if(question.LeftOperand < question.RightOperand){
				int temp = question.LeftOperand;
				question.LeftOperand = question.RightOperand;
				question.RightOperand = temp;
			}
			question.Result = question.LeftOperand - question.RightOperand;
			break;
		case Operator.Multiple:
			question.LeftOperand = UnityEngine.Random.Range(1, maxOperand);
			question.RightOperand = UnityEngine.Random.Range(1, maxOperand);
			question.Result = question.LeftOperand * question.RightOperand;
			break;
		case Operator.Division:	//为简化计算过程，保证左右操作数都大于1
			// LeftOperand starts at 0, so the loop always runs at least once. It rounds a random
			// value down to a multiple of RightOperand and retries on 0 or on a quotient of 1.
			// Example: max 10, right 3, draw 8 gives 8/3*3 = 6, so the result is 2.
			while(question.LeftOperand==0 || question.LeftOperand == question.RightOperand ) {
				question.RightOperand = UnityEngine.Random.Range(2, maxOperand);
				question.LeftOperand = UnityEngine.Random.Range(2, maxOperand)/question.RightOperand*question.RightOperand;//整除
			}
			question.Result =  question.LeftOperand/question.RightOperand;
			break;
		}
		// Zero placeholders fill the three slots, and the correct answer goes into a random one.
		question.Options = new System.Collections.Generic.List<int>(3){0,0,0};
		int resultLen = question.Result.ToString().Length;
		int resultIndex = UnityEngine.Random.Range(0,3);
		question.Options[resultIndex] = question.Result;
		//如果是两位数或三位数，那么高位不变，随机生成低位，以防选项结果完全无法猜测
		int ge = question.Result%10;
		for(int i=0;i<3;i++){
			if(resultIndex != i) {
				int option = 0;
				// Wrong options have the result's digit count and reject 0 and any value already
				// present. Above 10, the units digit is replaced by the result's. Example: for
				// result 47, a draw of 83 becomes 87.
				while(option == 0 || question.Options.Contains(option)) {
					int minValue =(int)UnityEngine.Mathf.Pow(10f,resultLen-1);
					int maxValue = (int)UnityEngine.Mathf.Pow(10f,resultLen);
					option = UnityEngine.Random.Range(minValue, maxValue);
					if(option>10) option = option- option%10 + ge;//如果是两位数或三位数，那么高位不变，随机生成低位，以防选项结果完全无法猜测
				}
				question.Options[i] = option;
			}
		}
		return question;		
	}
}


public class Question:IEquatable<Question> {
	public Operator Sign;	//运算符
	public int LeftOperand;	//左操作数
	public int RightOperand;	//右操作数
	public int Result;
	
	public List<int> Options;
	
	/// <summary>
	/// Ignores Result and Options, so two questions are equal when their operands and sign match.
	/// </summary>
	public bool Equals(Question other) {
		if(other == null) {
			return false;
		}
		return this.LeftOperand.Equals(other.LeftOperand)&&this.RightOperand.Equals(other.RightOperand)&&this.Sign.Equals(other.Sign);
	}
}

public class ImagePosition {
	public Rect Position;
	public Texture Image;
	/// <summary>
	/// Read by OnGUI. PlaySound sets it part by part.
	/// </summary>
	public bool Show;
}
